/// <summary>
/// Plain class with no fields, only an empty public constructor.
/// </summary>
public class TrackingDataModel {
    public TrackingDataModel() {
		
	}
	
}
