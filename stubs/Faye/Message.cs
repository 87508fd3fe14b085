// Replacement for the FayeNet client (Faye.Message): the data of a Bayeux publish, a JSON object built with its indexer (LitJson).
using LitJson;

namespace Faye
{
	public class Message : JsonData
	{
	}
}
