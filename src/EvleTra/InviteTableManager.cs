/*
 * Turns a table invitation into a seat at the inviter's table in three notification steps. An
 * invite shows a yes/no alert, and accepting it joins the sender's room. The room-joined
 * notification that follows then joins the sender's table, and the table-joined notification opens
 * the game scene with that table. The invitation and an accepted flag are kept between steps, and
 * WakeUp must run to subscribe the handlers.
 */
using Assets.Scripts.BaseObjects;
namespace EvleTra
{
    public class InviteTableManager : Singleton<InviteTableManager>
    {
        private TableInvitation tableInvitation;
        private bool isInviteReceived;

        private InviteTableManager()
        {
        }

        public void WakeUp()
        {
            subscribeToNotificationWithSelector(OKConstants.NotificationType.InviteTableReceived, InviteReceived);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.JoinedRoom, JoinedRoom);
            subscribeToNotificationWithSelector(OKConstants.NotificationType.JoinedTable, JoinedTable);
        }

        void InviteReceived(Notification notification)
        {
            // A second invite that arrives before the room join replaces this one, so the table
            // joined is the latest invitation's.
            tableInvitation = (TableInvitation)notification.Data;
            AlertWindow.Instance().ShowAlertYesNo("DAVET", tableInvitation.Sender.Name.ToUpperTR() + " seni " + tableInvitation.Bet.FormatTR()+" altın girişli bir oyuna davet ediyor. \n Oynamak ister misin?", () => {
                isInviteReceived = true;
                Singleton<WSAPI>.Instance.JoinRoom(tableInvitation.Sender.GameState.RoomId);
            }, null);
        }

        void JoinedRoom(Notification notification)
        {
            // Only the join that follows an accepted invite goes on to the stored invitation's
            // table; any other room join is left alone.
            if (isInviteReceived)
            {
                isInviteReceived = false;
                Singleton<WSAPI>.Instance.JoinTable(tableInvitation.Sender.GameState.TableId);
            }
        }
        /// <summary>
        /// Runs for any table join, not only invited ones.
        /// </summary>
        void JoinedTable(Notification notification)
        {
            Table table = (Table)notification.Data;

            // The table is stored as the game scene's parameter before that scene is requested.
            Singleton<SceneManager>.Instance.SetParam(typeof(GameSceneController), "table", table);
            Singleton<SceneManager>.Instance.GotoGameScene();
        }

    }
}
