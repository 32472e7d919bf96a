/*
 * Holds the input and output channel counts of a board.
 */
namespace PrisaDex.NC1IPConfiguration
{
   public struct BoardConfig
   {
      public int NumInputChannels { get; set; }
      public int NumOutputChannels { get; set; }
   }
}
