/*
 * Declares DataReceive, a callback that takes the sending TCPUser and the received String data.
 */
using System;
using MIDALIN.Backend;
using MIDALIN.Entity;
using UnityEngine;
using System.Net.Sockets;

namespace MIDALIN.Connection {
    public delegate void DataReceive(TCPUser sender, String data);
}
