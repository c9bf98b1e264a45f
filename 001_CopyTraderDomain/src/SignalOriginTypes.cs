/*
 * Names where a signal comes from, server or client; the private constructor keeps the set to
 * these two.
 */
using RichillCapital.SharedKernel;

namespace CopyTrader.Domain
{
    public sealed class SignalOriginTypes : Enumeration<SignalOriginTypes>
    {
        private SignalOriginTypes(string name, int value) : base(name, value)
        {
        }

        public static readonly SignalOriginTypes Server = new SignalOriginTypes("Server", 0);
        public static readonly SignalOriginTypes Client = new SignalOriginTypes("Client", 1);
    }
}
