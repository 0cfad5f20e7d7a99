using System.Windows.Forms;

using BDGame.World;
using BDGame.Helpers;
using BDCore;
using BDCore.Helpers;

namespace BDGame
{
    /// <summary>
    /// Editor mode is set by the editor window while it is open, and Play mode is restored when it
    /// closes.
    /// </summary>
    enum eGameMode
    {
        Play, Editor
    }
}
