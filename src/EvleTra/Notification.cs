/*
 * Carries one notification's sender, type and optional payload; handlers cast Data to the type
 * each post sends, such as bool for reachability or Table for a joined table. Data stays null with
 * the two-argument constructor.
 */
using System;
using UnityEngine;

namespace EvleTra
{
    public class Notification {
        public UnityEngine.Object Sender;
        public OKConstants.NotificationType Type;
        public object Data;

        public Notification(UnityEngine.Object sender, OKConstants.NotificationType type){
            Sender = sender;
            Type = type;
        }

        public Notification(UnityEngine.Object sender, OKConstants.NotificationType type, object data){
            Sender = sender;
            Type = type;
            Data = data;
        }
    }
}
