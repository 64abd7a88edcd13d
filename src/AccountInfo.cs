/*
 * Plain mutable container of public account fields, with no methods or validation.
 */
using UnityEngine;

public class AccountInfo
{
    public string DeviceId;
    public string Nickname;
    public int Level;
    public long Chips;
    public int Gold;
    public int HatId;
}
