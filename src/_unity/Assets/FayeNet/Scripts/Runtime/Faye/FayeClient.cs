/*
 * Declares three callback delegates; two of them receive a JsonData argument.
 */
using LitJson;
using WebSocketSharp;


namespace Faye
{
    public delegate void FayeCallback();
    public delegate void UnsubscriptionCallback(JsonData param);
    public delegate void SendCallback(JsonData param);
}
