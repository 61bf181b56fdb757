/*
 * Issue data carried across the service contract; the client only passes it on.
 */
using System.Runtime.Serialization;

namespace IXVEVO.SupportFramework.Common.HPSAIssues
{
    [DataContract]
    public class ActionItemBase
    {
    }
}
