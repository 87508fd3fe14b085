/*
 * Singleton holding one uuid string, which stays empty until something assigns it.
 */
namespace Jalriren.Core
{
	public class TemporaryLoginID : SavableSingleton<TemporaryLoginID> {
		public string uuid = string.Empty;
	}
}
