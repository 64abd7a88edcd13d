/*
 * Turns Error responses from the shared response event into ErrorMessageObject values, reports
 * each one to OnErrorReceived, and also returns it so callers can use HandleError directly.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using UnityEngine;
    using System;

    public class ErrorService : BaseService
    {
        public Action<ErrorMessageObject> OnErrorReceived;

        /// <summary>
        /// Missing fields fall back to -1, empty text, the red background or the action none.
        /// languageKey fills MessageKey, and javaProxy is true only when the field is present and
        /// true. The listener runs before the object is returned.
        /// </summary>
        public ErrorMessageObject HandleError(JSONObject _obj)
        {
            Debug.LogError("HandleError: " + _obj);

            ErrorMessageObject errorMessageObject = new ErrorMessageObject();
            errorMessageObject.CmdId = !_obj.HasField("cmdId") ? -1 : (int) _obj["cmdId"].n;
            errorMessageObject.Code = !_obj.HasField("code") ? -1 : (int) _obj["code"].n;
            errorMessageObject.MessageCode = !_obj.HasField("messageCode") ? -1 : (int) _obj["messageCode"].n;
            errorMessageObject.Message = !_obj.HasField("message") ? string.Empty : _obj["message"].str;
            errorMessageObject.HeaderKey = !_obj.HasField("headerKey") ? string.Empty : _obj["headerKey"].str;
            errorMessageObject.MessageKey = !_obj.HasField("languageKey") ? string.Empty : _obj["languageKey"].str;
            errorMessageObject.MessageKey2 = !_obj.HasField("languageKey2") ? string.Empty : _obj["languageKey2"].str;
            errorMessageObject.ButtonKey = !_obj.HasField("buttonKey") ? string.Empty : _obj["buttonKey"].str;
            errorMessageObject.Color = !_obj.HasField("headerColor")
                ? UITools.COLOR_BACKGROUND_RED
                : UITools.HexToColor(_obj["headerColor"].str);
            errorMessageObject.Action = !_obj.HasField("action") ? "none" : _obj["action"].str;
            errorMessageObject.javaProxy = _obj.HasField("javaProxy") && _obj["javaProxy"].b;

            OnErrorReceived?.Invoke(errorMessageObject);

            return errorMessageObject;
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;

            // ItemService receives the same Error responses through the shared event and sends
            // them to OnItemError, so one server error can reach both listeners.
            switch (cmd)
            {
                case "Error":
                    HandleError(SMFObject);
                    break;
            }
        }
    }
}
