// TEMPORARY declaration skeleton: replaced by the real battle classes.
namespace CalriVex { public class Battlefield { public enum PK_TYPE {} } public class War3 {} }
