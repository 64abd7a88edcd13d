// A world-map model object (world, region, location) that takes server updates and tells listeners that it changed.
namespace com.norvira.gop_tt.client.model {
	/// <summary>Listener shape for a model's update event: who changed, and which property flag.</summary>
	public delegate void ObjectUpdatedHandler(INotifyWhenUpdated sender, string flag);

	public interface INotifyWhenUpdated {
		void UpdateProperties(string jsonString);
	}
}
