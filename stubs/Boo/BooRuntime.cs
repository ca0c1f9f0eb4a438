// Stand-in for the Boo runtime (Boo.Lang) that the converted scripts call: ICallable.
namespace Boo.Lang
{
	public interface ICallable { object Call(object[] args); }
}
