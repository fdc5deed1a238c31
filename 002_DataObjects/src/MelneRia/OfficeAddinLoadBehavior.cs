namespace MelneRia {
    
    
    /// <summary>
    /// Enum that specifies how a COM add-in should load.
    /// </summary>
    public enum OfficeAddinLoadBehavior {
        
        /// <summary>
        /// Values are explicit rather than sequential; keep each number unchanged when editing.
        /// </summary>
        LoadOnDemand = 9,
        
        LoadAtStartup = 3,
        
        LoadFirstTimeThenLoadOnDemand = 16,
    }
}
