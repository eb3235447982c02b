namespace RunSWMM5
{
    /// <summary>   A base thumbnail. </summary>
    public class BaseThumbnail
    {
        /// <summary>   Gets or sets the identifier. </summary>
        /// <value> The identifier. </value>
        internal int ID { get; set; }

        /// <summary>   Initializes a new instance of the <see cref="BaseThumbnail"/> class. </summary>
        public BaseThumbnail()
        {
        }
    }
}
