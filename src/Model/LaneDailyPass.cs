/*
 * Maps lane daily pass records onto the LaneDailyPass table through Fluent NHibernate, and
 * declares PassData, a plain carrier for pass fields that has no mapping of its own. Columns take
 * their property names, since no Map call here names a column.
 */
using System;
using FluentNHibernate.Mapping;
namespace RalleLor.DataSynchronization.Model
{
    public class LaneDailyPassMapping: ClassMap<LaneDailyPass>
    {
        public LaneDailyPassMapping()
        {
            Map(x => x.ProjectID);
            Map(x => x.PlazaID);
            // The key is LaneTransactionNumber alone and the caller assigns it, so it must be set
            // before a save. Two rows with the same number collide even when their ProjectID or
            // PlazaID differ.
            Id(x => x.LaneTransactionNumber).GeneratedBy.Assigned();
            Map(x => x.BarcodeData);
            Map(x => x.OptType);
            Map(x => x.LaneID);
            Map(x => x.PlateNumber);
            Map(x => x.IsValidate);
            // Both timestamps are declared with the datetime2 type. The nullable properties let
            // either time stay empty.
            Map(x => x.IssueTime).CustomType("datetime2");
            Map(x => x.ValidateTime).CustomType("datetime2");
            Map(x => x.IsTFD);
            
            Table("LaneDailyPass");
        }
    }
    public class LaneDailyPass
    {
        public virtual int ProjectID { get; set; }
        public virtual int PlazaID { get; set; }
        public virtual long LaneTransactionNumber { get; set; }
        public virtual string BarcodeData { get; set; }
        public virtual int OptType { get; set; }
        public virtual int LaneID { get; set; }
        public virtual string PlateNumber { get; set; }
        public virtual int IsValidate { get; set; }
        public virtual DateTime ? IssueTime { get; set; }
        public virtual DateTime ? ValidateTime { get; set; }
        public virtual int IsTFD { get; set; }
    }
    public class PassData
    {
        public int PlazaID { get; set; }
        public string BarcodeData { get; set; }
        public int BarcodeType { get; set; }
        public string dtValidity { get; set; }
        public int Direction { get; set; }
        public int ValidateType { get; set; }
        public string SychPlazaID { get; set; }
        public string PlateNumber { get; set; }
        public int FisrtOut { get; set; }
        public int SecondIn { get; set; }
        public int FinalOut { get; set; }
    }
}
