namespace MIDALIN.Connection {
    /// <summary>
    /// The sender named by DataReceive handlers.
    /// </summary>
    public class TCPUser {
    }
}
