/*
 * Holds how many input and output channels a board has, as two counts.
 */
using Newtonsoft.Json;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace PrisaDex.NC1ConnectorConfigurator
{
    public struct BoardConfig
    {
        public int NumInputChannels { get; set; }
        public int NumOutputChannels { get; set; }
    }
}
