/*
 * An object kept in a ReusableObjectsFactory pool. Deactivate hands it back to the factory
 * (DownReusableObject).
 */
namespace FrozenFramework.ReusableObject
{
	public interface IReusableObject<T>
	{
		T Type { get; }
		bool IsActive { get; }
		void Activate();
		void Deactivate();
	}
}
