/*
 * A hint with no behaviour beyond the base hint popup.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class HintEnterArea : HintBase
{

}
