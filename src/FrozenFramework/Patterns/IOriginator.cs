/*
 * An object whose state can be saved to a memento and set back from one (memento pattern).
 */
namespace FrozenFramework.Patterns
{
	public interface IOriginator
	{
		IMemento CreateMemento();
		void SetMemento(IMemento memento);
	}
}
