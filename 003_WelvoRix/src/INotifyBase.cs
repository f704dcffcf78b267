/*
 * Declares a read-write IsChanged flag for implementers.
 */
namespace WelvoRix
{
    public interface INotifyBase
    {
        bool IsChanged { get; set; }
    }
}
