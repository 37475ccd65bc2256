/*
 * Status of cable preparation: started, continue, wait or failed.
 */
namespace BelnoRo.Core.Plugins
{
	public enum CablePreperation
	{
		Started,
		Continue,
		Wait,
		Failed
	}
}
