namespace Framework.UI.Admin.IxteZoServicesReferences {
    
    
    /// <summary>
    /// The contract of the IxteZo web service that IxtezoServicesClient calls: DoWork and
    /// Register(serial, product id), each also in the Begin/End form.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IxteZoServicesReferences.IIxtezoServices")]
    public interface IIxtezoServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIxtezoServices/DoWork", ReplyAction="http://tempuri.org/IIxtezoServices/DoWorkResponse")]
        void DoWork();
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IIxtezoServices/DoWork", ReplyAction="http://tempuri.org/IIxtezoServices/DoWorkResponse")]
        System.IAsyncResult BeginDoWork(System.AsyncCallback callback, object asyncState);
        
        void EndDoWork(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIxtezoServices/Register", ReplyAction="http://tempuri.org/IIxtezoServices/RegisterResponse")]
        string Register(string serialNo, string productId);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IIxtezoServices/Register", ReplyAction="http://tempuri.org/IIxtezoServices/RegisterResponse")]
        System.IAsyncResult BeginRegister(string serialNo, string productId, System.AsyncCallback callback, object asyncState);
        
        string EndRegister(System.IAsyncResult result);
    }
}
