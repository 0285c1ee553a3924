// TEMPORARY declaration skeleton: replaced by the real network layer.
namespace USocket.Messages { public class UMessage {} }
namespace USocket.Net { public class UnitySocket {} }
namespace CalriVex { public class MD5Helper {} }
