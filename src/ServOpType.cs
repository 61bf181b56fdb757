namespace IXVEVO.SupportFramework.ServiceManager
{
    /// <summary>
    /// This operation type is used to tell HPSA what kind of operating you want to to perform.
    /// For example you can send Force and tell HPSA to force the aquition process. 
    /// This applies to any future operation types, but you can safely send Normal for all current operations
    /// and safely ignore this enum in those cases.
    /// </summary>
    public enum ServOpType
    {
        /// <summary>Normal mode will abort and tell the caller if there is already a download happening</summary>
        Normal,

        /// <summary>Force mode will force the download and besteffort to kill the acquision process even though 
        /// it violates many of the download aqusition state machine requirements. When you send Force, you are telling the supported 
        /// service to "do your best" so you will not recieve an error. If HPSA cannot abort the download it will force  
        /// it as well as possible </summary>
        Force
    }
}
