namespace DissipativeInputProcessing
{
    interface IFrameMemoryManagementQueue
    {
        /// <summary>
        /// Takes one sample frame, whose image size is used for every frame.
        /// </summary>
        void Initialize(IFrame frameExample);

        void PickFrame(IFrame frame);

        /// <summary>
        /// Максимально допустимый объём памяти в байтах.
        /// </summary>
        int MaxAllowableSpace { get; set; }
    }
}
