/*
 * Kind of analysis scan passed to the service; the client only passes it on.
 */
namespace IXVEVO.SupportFramework.Common.HPSAIssues
{
    public enum ScanTypeEnum
    {
    }
}
