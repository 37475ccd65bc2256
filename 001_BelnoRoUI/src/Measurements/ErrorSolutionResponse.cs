/*
 * Two possible answers to an error: restart the test or stop it.
 */
namespace BelnoRo.UI.Measurements
{
    public enum ErrorSolutionResponse
    {
        RestartTest,
        StopTest,
    }
}
