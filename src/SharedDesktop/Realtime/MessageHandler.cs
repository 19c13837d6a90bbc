/*
 * Callback that receives one message of type TMessage and returns nothing.
 */
namespace SharedDesktop.Realtime
{
    public delegate void MessageHandler<TMessage>(TMessage message);
}
