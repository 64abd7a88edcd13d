/*
 * Each new service instance subscribes itself to the shared ExternalCommunicator response event,
 * and CallApi forwards requests to whatever OnCallApi delegate has been assigned.
 */
namespace com.norvira.gop_tt.communications.api.services {
    public class BaseService {

        public CallApiDelegate OnCallApi;
        public delegate int CallApiDelegate(string _method, JSONObject _data, string errorMsg, int _timeOutSeconds, bool testDebug);

        public BaseService() {
            Singleton<ExternalCommunicator>.Instance.OnSMFResponds += OnSMFRespondsRecieved;
        }

        protected virtual int CallApi(string _method, JSONObject _data, string _errorMsg = "processing_request_failed",
            int _timeOutSeconds = 20,
            bool testDebug = false) {
            // Throws NullReferenceException if OnCallApi is still null. Omitted arguments default
            // to a 20 second timeout.
            return OnCallApi(_method, _data, _errorMsg, _timeOutSeconds, testDebug);
        }

        public virtual void OnCallbackError(string error) { }
        public virtual void OnSMFRespondsRecieved(JSONObject SMFObject) { }
    }
}
