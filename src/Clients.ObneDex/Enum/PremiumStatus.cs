/*
 * Premium state of a client: Inactive has value 0, Active has value 1.
 */
namespace Clients.ObneDex.Enum
{
    public enum PremiumStatus
    {
        Inactive,
        Active
    }
}
