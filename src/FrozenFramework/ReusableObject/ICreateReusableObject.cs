/*
 * Makes a new object of a type for a ReusableObjectsFactory; null when it cannot make that type.
 */
namespace FrozenFramework.ReusableObject
{
	public interface ICreateReusableObject<T>
	{
		IReusableObject<T> Create(T type);
	}
}
