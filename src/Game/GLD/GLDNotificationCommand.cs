/*
 * Local-notification command that only adds an injected GLDStateModel to its base.
 */
using ZenmeNia;

namespace Game.GLD
{
    public class GLDNotificationCommand : RequestGeneralLocalNotificationCommand
    {
        [Inject]
        public GLDStateModel GLDStateModel { get; set; }
    }
}
