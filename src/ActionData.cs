using System;

/// <summary>
/// A class that represents an action. 
/// </summary>
public class ActionData {

    #region Public Fields
    /// <summary>
    /// The data for the action.
    /// </summary>
    public JSONObject data;

    /// <summary>
    /// The action function to apply.
    /// </summary>
    public String function;

    /// <summary>
    /// The timeOut for the action.
    /// </summary>
    public double timeOut;
    #endregion
}
