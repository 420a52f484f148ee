using System.Linq;

namespace Snakes
{
    /// <summary>
    /// This class is used by the game's menu system to control
    /// the abstract menu from the clouds above, from the sphere 
    /// of the menus, in the quiet of the computer.
    /// </summary>
    public static class MenuControlAccess
    {

        /// <summary>A boolean indicating if the button to be used to accept has been pressed</summary>
        public static bool Accept
        {
            get 
            {
                // On Xbox only the main controller's raw button 1 counts. Elsewhere, an accept
                // press from any controller counts.
                if (TheGame.IsXbox)
                    return TheGame.Get.MainController.button1;
                else
                    return TheGame.Get.AnyController.Accept;
            }
        }

        /// <summary>A boolean indicating if the button to be used to go back to previous menu has been pressed</summary>
        public static bool Back
        {
            get 
            {
                // Uses the same split as Accept: raw button 2 on Xbox, and any controller's back
                // press elsewhere.
                if (TheGame.IsXbox)
                    return TheGame.Get.MainController.button2;
                else
                    return TheGame.Get.AnyController.Back;
            }
        }

        /// <summary>An integer indicating the change in the Y position of the menu</summary>
        public static int YChange
        {
            get 
            {
                if (TheGame.IsXbox)
                    return TheGame.Get.MainController.StepY;
                else
                    return TheGame.Get.AnyController.YAxis;
            }
        }

        /// <summary>
        /// Horizontal counterpart of YChange. On Xbox it is stepped from the main controller, and
        /// elsewhere it is read from any controller's X axis.
        /// </summary>
        public static int XChange
        {
            get 
            {
                if (TheGame.IsXbox)
                    return TheGame.Get.MainController.StepX;
                else
                    return TheGame.Get.AnyController.XAxis;
            }
        }
    }
}
