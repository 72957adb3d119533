namespace mideLio.CYLETOR
{
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="proxRequest", WrapperNamespace="CYLETOR_PP", IsWrapped=true)]
    public partial class proxRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=0)]
        public string id;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=1)]
        public string code;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=2)]
        public string session;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=3)]
        public int op;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=4)]
        public string data;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="proxResponse", WrapperNamespace="CYLETOR_PP", IsWrapped=true)]
    public partial class proxResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=0)]
        public int proxResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=1)]
        public int _wyn;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=2)]
        public string _opis;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=3)]
        public string _odp;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="CYLETOR_PP", Order=4)]
        public string _s2;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class proxCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        
        private object[] results;
        
        public proxCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }
        
        public int _wyn
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
        
        public string _opis
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
        
        public string _odp
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((string)(this.results[2]));
            }
        }
        
        public string _s2
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((string)(this.results[3]));
            }
        }
        
        public int Result
        {
            get
            {
                base.RaiseExceptionIfNecessary();
                return ((int)(this.results[4]));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CYLETOR_PPSoapClient : System.ServiceModel.ClientBase<mideLio.CYLETOR.CYLETOR_PPSoap>, mideLio.CYLETOR.CYLETOR_PPSoap
    {
        
        private BeginOperationDelegate onBeginproxDelegate;
        
        private EndOperationDelegate onEndproxDelegate;
        
        private System.Threading.SendOrPostCallback onproxCompletedDelegate;
        
        public CYLETOR_PPSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public event System.EventHandler<proxCompletedEventArgs> proxCompleted;
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        mideLio.CYLETOR.proxResponse mideLio.CYLETOR.CYLETOR_PPSoap.prox(mideLio.CYLETOR.proxRequest request)
        {
            return base.Channel.prox(request);
        }
        
        public int prox(string id, string code, string session, int op, string data, out int _wyn, out string _opis, out string _odp, out string _s2)
        {
            mideLio.CYLETOR.proxRequest inValue = new mideLio.CYLETOR.proxRequest();
            inValue.id = id;
            inValue.code = code;
            inValue.session = session;
            inValue.op = op;
            inValue.data = data;
            mideLio.CYLETOR.proxResponse retVal = ((mideLio.CYLETOR.CYLETOR_PPSoap)(this)).prox(inValue);
            _wyn = retVal._wyn;
            _opis = retVal._opis;
            _odp = retVal._odp;
            _s2 = retVal._s2;
            return retVal.proxResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult mideLio.CYLETOR.CYLETOR_PPSoap.Beginprox(mideLio.CYLETOR.proxRequest request, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.Beginprox(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult Beginprox(string id, string code, string session, int op, string data, System.AsyncCallback callback, object asyncState)
        {
            mideLio.CYLETOR.proxRequest inValue = new mideLio.CYLETOR.proxRequest();
            inValue.id = id;
            inValue.code = code;
            inValue.session = session;
            inValue.op = op;
            inValue.data = data;
            return ((mideLio.CYLETOR.CYLETOR_PPSoap)(this)).Beginprox(inValue, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        mideLio.CYLETOR.proxResponse mideLio.CYLETOR.CYLETOR_PPSoap.Endprox(System.IAsyncResult result)
        {
            return base.Channel.Endprox(result);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public int Endprox(System.IAsyncResult result, out int _wyn, out string _opis, out string _odp, out string _s2)
        {
            mideLio.CYLETOR.proxResponse retVal = ((mideLio.CYLETOR.CYLETOR_PPSoap)(this)).Endprox(result);
            _wyn = retVal._wyn;
            _opis = retVal._opis;
            _odp = retVal._odp;
            _s2 = retVal._s2;
            return retVal.proxResult;
        }
        
        private System.IAsyncResult OnBeginprox(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            string id = ((string)(inValues[0]));
            string code = ((string)(inValues[1]));
            string session = ((string)(inValues[2]));
            int op = ((int)(inValues[3]));
            string data = ((string)(inValues[4]));
            return this.Beginprox(id, code, session, op, data, callback, asyncState);
        }
        
        private object[] OnEndprox(System.IAsyncResult result)
        {
            int _wyn = this.GetDefaultValueForInitialization<int>();
            string _opis = this.GetDefaultValueForInitialization<string>();
            string _odp = this.GetDefaultValueForInitialization<string>();
            string _s2 = this.GetDefaultValueForInitialization<string>();
            int retVal = this.Endprox(result, out _wyn, out _opis, out _odp, out _s2);
            return new object[] {
                    _wyn,
                    _opis,
                    _odp,
                    _s2,
                    retVal};
        }
        
        private void OnproxCompleted(object state)
        {
            if ((this.proxCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.proxCompleted(this, new proxCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void proxAsync(string id, string code, string session, int op, string data)
        {
            this.proxAsync(id, code, session, op, data, null);
        }
        
        public void proxAsync(string id, string code, string session, int op, string data, object userState)
        {
            if ((this.onBeginproxDelegate == null))
            {
                this.onBeginproxDelegate = new BeginOperationDelegate(this.OnBeginprox);
            }
            if ((this.onEndproxDelegate == null))
            {
                this.onEndproxDelegate = new EndOperationDelegate(this.OnEndprox);
            }
            if ((this.onproxCompletedDelegate == null))
            {
                this.onproxCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnproxCompleted);
            }
            base.InvokeAsync(this.onBeginproxDelegate, new object[] {
                        id,
                        code,
                        session,
                        op,
                        data}, this.onEndproxDelegate, this.onproxCompletedDelegate, userState);
        }
    }
}
