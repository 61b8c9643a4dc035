/*
 * Four state names for durable HTTP operations, exposed as string constants.
 */
namespace Entidades.Client.Outbox
{
    public static class DurableHttpOperationStates
    {
        public const string Pending = "Pending";
        public const string Confirmed = "Confirmed";
        public const string Rejected = "Rejected";
        public const string Applied = "Applied";
    }
}
