namespace VMOLibrary.CnxRestSvc {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum resourceType {
        
        /// <remarks/>
        MESSAGE,
        
        /// <remarks/>
        STREAM,
        
        /// <remarks/>
        BROADCASTMESSAGE,
        
        /// <remarks/>
        STREAM_URI,
    }

    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [global::System.SerializableAttribute()]
    public enum sensitivityType {
        
        /// <remarks/>
        Normal,
        
        /// <remarks/>
        Personal,
        
        /// <remarks/>
        Private,
        
        /// <remarks/>
        Confidential,
    }
}
