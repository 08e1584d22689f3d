/*
 * Holds one visitor's status, table seat and linked level. Setting Status to a different value
 * raises OnVisitorChangeStatus with the visitor and its old status, and the owning Visitors list
 * relays that event; setting the same value raises nothing.
 */
using GameData.Progress;
using UnityEngine;
using UserData.Progress;
using UserData.Settings;

namespace UserData.Progress
{
    public class Visitor: Progress<VisitorConfig>
    {

        #region public properties

        internal event System.Action<Visitor, VisitorStatus> OnVisitorChangeStatus;

        public VisitorStatus Status
        {
            get { return m_status; }
            set
            {
                if (m_status != value)
                {
                    VisitorStatus old = m_status;
                    m_status = value;
                    Core.Utility.ActionUtility.SafeInvoke(OnVisitorChangeStatus, this, old);
                }
            }
        }

        #endregion

        #region constructors

        public Visitor(){}
        /// <summary>
        /// Assigning Spawned here matches the field initializer, so no event fires. TablePlace
        /// stays -1 until SpawnVisitor assigns a place.
        /// </summary>
        public Visitor(int id): base(id)
        {
            Status = VisitorStatus.Spawned;
            Table = null;
            TablePlace = -1;
        }

        #endregion

        #region public properties
        
        public Table Table { get; set; }
        public Level Level { get; set; }
        public int TablePlace { get; set; }
        public bool Entered { get; set; }
        #endregion

        #region private fields
        /// <summary>
        /// Backing field kept for fsProperty serialization; the parameterless constructor leaves it
        /// at Spawned for loading.
        /// </summary>
        [FullSerializer.fsProperty]
        private VisitorStatus    m_status = VisitorStatus.Spawned;
        #endregion
    }
}
