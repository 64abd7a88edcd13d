/*
 * An ApiProxy subclass whose empty constructor adds no behaviour of its own.
 */
using UnityEngine;



public class AppleInappsApiProxy : ApiProxy
{
    public AppleInappsApiProxy()
    {      
    }
}
