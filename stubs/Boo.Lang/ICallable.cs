// Stand-in for Boo's runtime library (Boo.Lang, not to be had here): the callable interface that
// Button names as a field type.
namespace Boo.Lang
{
    public interface ICallable
    {
    }
}
