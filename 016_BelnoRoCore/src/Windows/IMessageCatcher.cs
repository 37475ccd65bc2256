/*
 * Internal to this assembly; an implementer only has to provide Stop.
 */
namespace BelnoRo.Core.Windows
{
	internal interface IMessageCatcher
	{
		void Stop();
	}
}
