namespace RunSWMM5
{
    /// <summary>   Values that represent VEPANET. </summary>
    public enum VEPANET : int
    {
        /// <summary>   An enum constant representing the epanet 2 2 option. </summary>
        EPANET2_0_12 = 0, EPANET2_2 = 1
    }
}
