// Stand-in for WampSharp namespaces that the code imports without using a type of theirs
// (WampSharp.Core, WampSharp.Core.Serialization, WampSharp.V2.Binding.Parsers, WampSharp.V2.Client,
// WampSharp.V2.Fluent, WampSharp.V2.Wamp): each holds one internal marker type so that the
// namespace exists. WampRpcOperationCalleeRegistrationInterceptor and RemoteProcedure are
// imported with `using static` and stand here without members, as no member of theirs is called.
namespace WampSharp.Core { internal static class NamespaceMarker { } }
namespace WampSharp.Core.Serialization { internal static class NamespaceMarker { } }
namespace WampSharp.V2.Binding.Parsers { internal static class NamespaceMarker { } }
namespace WampSharp.V2.Client { internal static class NamespaceMarker { } }
namespace WampSharp.V2.Fluent { internal static class NamespaceMarker { } }
namespace WampSharp.V2.Wamp { internal static class NamespaceMarker { } }

namespace WampSharp.V2.Core.Contracts
{
    public static class WampRpcOperationCalleeRegistrationInterceptor { }
}

namespace WampSharp.V2.Rpc
{
    public static class RemoteProcedure { }
}
