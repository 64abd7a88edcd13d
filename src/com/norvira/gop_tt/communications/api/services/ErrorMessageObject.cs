/*
 * Holder for one parsed server error. Its defaults of -1, empty text and red background are the
 * same values ErrorService.HandleError uses for missing fields, except for Action.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using UnityEngine;

    public class ErrorMessageObject
    {
        public bool javaProxy;
        public int CmdId = -1;
        public int Code = -1;
        public int MessageCode = -1;
        public string Message = string.Empty;
        public string HeaderKey = string.Empty;
        public string MessageKey = string.Empty;
        public string MessageKey2 = string.Empty;
        public string ButtonKey = string.Empty;
        public Color Color = UITools.COLOR_BACKGROUND_RED;
        public string Action = string.Empty;
    }
}
