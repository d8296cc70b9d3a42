// Stands in for the InControl input library, written for this project: one empty type, so that `using InControl;` resolves.
namespace InControl
{
	public class InputDevice
	{
	}
}
