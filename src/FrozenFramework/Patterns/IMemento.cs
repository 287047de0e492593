/*
 * Marker of a saved state (memento pattern). Level files are lists of mementos.
 */
namespace FrozenFramework.Patterns
{
	public interface IMemento
	{
	}
}
