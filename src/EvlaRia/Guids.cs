namespace EvlaRia {
    using System;
    
    
    /// <summary>
    ///   Provides access to the GUIDs of EvlaRia.
    /// </summary>
    internal static class Guids {
        /// <summary>
        /// EvlaRia. Default value is "30a91731-de47-4fe3-98c3-ddbb70cb34c2".
        /// </summary>
        public static System.Guid EvlaRia = new System.Guid("30a91731-de47-4fe3-98c3-ddbb70cb34c2");
        
        /// <summary>
        /// NoCMASourceDVCAL. Default value is "9de8ed86-af6f-4cb2-bee7-49e5a0923a7e".
        /// </summary>
        public static System.Guid NoCMASourceDVCAL = new System.Guid("9de8ed86-af6f-4cb2-bee7-49e5a0923a7e");
        
        /// <summary>
        /// NoCMASourceLexiconBefehl. Default value is "1c597d30-002b-4ab1-84e6-142278ac5f56".
        /// </summary>
        public static System.Guid NoCMASourceLexiconBefehl = new System.Guid("1c597d30-002b-4ab1-84e6-142278ac5f56");
    }
}
