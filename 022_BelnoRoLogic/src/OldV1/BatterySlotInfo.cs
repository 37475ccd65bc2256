/*
 * Groups the state of one battery slot as settable properties: identifiers, state texts, retry
 * count, backup path, configuration texts, and the analysis result and parameter objects. Only the
 * busy flag has an explicit backing field, and that field is volatile.
 */
using BelnoRo.Logic.Data;
using BelnoRo.Logic.Measurement;

namespace BelnoRo.Logic.OldV1
{
    public class BatterySlotInfo
    {
        #region DataMembers

        /// <summary>
        /// Volatile, so a write from one thread is seen by reads on other threads; it does not make
        /// a read-then-write sequence on IsBusy atomic.
        /// </summary>
        private volatile bool _slotBusy;

        #endregion DataMembers

        #region public members

        public string GroupID { get; set; }

        public int SlotID { get; set; }

        public string AnalysisName { get; set; }

        public string State { get; set; }

        public string PossibleCommands { get; set; }

        public string PauseState { get; set; }

        public string StopCode { get; set; }

        public int TryCnt { get; set; }

        public string BackupPath { get; set; }

        public AnalysisResults AnalysisResults { get; set; }

        public AnalysisParameters AnalysisParameters { get; set; }

        public bool IsBusy
        {
            get
            {
                return _slotBusy;
            }

            set
            {
                _slotBusy = value;
            }
        }

        public string ChargerConfiguration { get; set; }

        public string DischargerConfiguration { get; set; }

        public bool Updating { get; set; }

        #endregion public members
    }
}
