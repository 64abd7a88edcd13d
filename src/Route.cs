/// <summary>
/// Plain serializable data holding a name, a list of node strings, and start and end Transforms.
/// </summary>
[System.Serializable]
public class Route {
    public string name;
    public System.Collections.Generic.List<string> nodeList;
    public UnityEngine.Transform startLocation;
    public UnityEngine.Transform endDestination;
}
