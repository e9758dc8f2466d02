// Stand-ins for three libraries the player names only in `using` lines: Optimized ScrollView Adapter
// (frame8.ScrollRectItemsAdapter.Util), NUImage and protobuf-csharp-port (Google.ProtocolBuffers).
// One internal type each puts the namespace into the assembly's metadata.

namespace frame8.ScrollRectItemsAdapter.Util { internal static class Placeholder { } }

namespace NUImage { internal static class Placeholder { } }

namespace Google.ProtocolBuffers { internal static class Placeholder { } }
