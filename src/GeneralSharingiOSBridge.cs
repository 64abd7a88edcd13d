/// <summary>
/// Empty type.
/// </summary>
public class GeneralSharingiOSBridge { }
