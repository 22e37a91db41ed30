/*
 * Holds options for a send; its one flag marks the send as unreliable.
 */
namespace TorriRex.Common.Net
{
	public class SendParameters
	{
		public bool Unreliable;

		public SendParameters()
		{
		}
	}
}
