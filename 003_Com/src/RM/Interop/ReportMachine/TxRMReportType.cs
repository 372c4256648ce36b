#pragma warning disable 1591

namespace RM.Interop.ReportMachine {
    
    
    /// <summary>
    /// TxRMReportType
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("b22203d6-6606-485b-9c29-ae8013e7807e", "RM.Interop.ReportMachine.TxRMReportType")]
    [System.Runtime.InteropServices.GuidAttribute("BCD82F25-B0E0-4087-A422-C0A4D012FB15")]
    public enum TxRMReportType {
        
        /// <summary>
        /// rmrtReport -> 0
        /// </summary>
        rmrtReport = 0,
        
        /// <summary>
        /// rmrtGridReport -> 1
        /// </summary>
        rmrtGridReport = 1,
        
        /// <summary>
        /// rmrtCellReport -> 2
        /// </summary>
        rmrtCellReport = 2,
    }
}
#pragma warning restore 1591
