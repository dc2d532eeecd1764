/*
 * A button whose ShowFocusCues override keeps it from ever drawing a focus rectangle.
 */
using System.Windows.Forms;

namespace Platform_Win.Controls {
        class BackButton : Button
        {
               protected override bool ShowFocusCues {
                    get {
                        return false;
                    }
                }
        }
}
