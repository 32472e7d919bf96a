#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

namespace FrameWork.Data.Launcher {

  #region Messages
  public sealed partial class configuration {
    #region Nested types
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static partial class Types {
      public sealed partial class video_settings_type {
        #region Nested types
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static partial class Types {
          /// <summary>
          /// Only the value that this build reads is listed (HLG, the HDR colour space); its wire
          /// number is this build's own.
          /// </summary>
          public enum e_color_space {
            e_cs_hlg = 3,
          }

          public enum e_color_coding {
          }

        }
        #endregion

      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
