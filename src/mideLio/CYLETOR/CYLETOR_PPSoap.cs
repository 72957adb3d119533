namespace mideLio.CYLETOR
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="CYLETOR_PP", ConfigurationName="CYLETOR.CYLETOR_PPSoap")]
    public interface CYLETOR_PPSoap
    {
        
        // CODEGEN: Generating message contract since the wrapper name (proxRequest) of message proxRequest does not match the default value (prox)
        [System.ServiceModel.OperationContractAttribute(Name="prox", Action="CYLETOR_PP/prox", ReplyAction="*")]
        proxResponse prox(proxRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="CYLETOR_PP/prox", ReplyAction="*")]
        System.IAsyncResult Beginprox(proxRequest request, System.AsyncCallback callback, object asyncState);
        
        proxResponse Endprox(System.IAsyncResult result);
    }
}
