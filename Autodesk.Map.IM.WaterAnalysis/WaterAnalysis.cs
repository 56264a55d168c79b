/*
 * Document plugin that, on load, gets the connection's map logic and registers the launch command
 * with it, then unregisters that command on unload before base unloading runs.
 */
using Autodesk.Map.IM.Forms;
using Autodesk.Map.IM.Map;

namespace Autodesk.Map.IM.WaterAnalysis
{
    /// <summary>
    /// Represents the water analysis document plugin.
    /// </summary>
    public class WaterAnalysis : DocumentPlugIn
    {
        private SSAMapCommands commands;
        #region WaterAnalysis events

        public override void OnLoad(object sender, System.EventArgs e)
        {
            base.OnLoad(sender, e);
            // When the connection has no map logic yet, one is created for it.
            MapLogic map = this.Document.Connection.GetMapLogic() ?? MapLogicService.GetInstance().CreateMapLogic(null, this.Document.Connection);
            commands = new SSAMapCommands(this.Document, map);
            this.commands.RegisterMapCommands();
        }

        public override void OnUnload(object sender, System.EventArgs e)
        {
            this.commands.UnRegisterMapCommands();
            base.OnUnload(sender, e);
        }
        #endregion
    }
}
