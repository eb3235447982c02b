namespace RunSWMM5
{
    /// <summary>   Extent. </summary>
    public struct TGIS_Extent
    {
        /// <summary>   Maximum x-coordinate. </summary>
        public double XMax;
        /// <summary>   Minimum x coordinate. </summary>
        public double XMin;
        /// <summary>   Maximum y coordinate. </summary>
        public double YMax;
        /// <summary>   Minimum y coordinate. </summary>
        public double YMin;
    }
}
