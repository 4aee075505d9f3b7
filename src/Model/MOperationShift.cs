/*
 * Maps operation shift master records onto the MOperationShift table with Fluent NHibernate, keyed
 * on ShiftID. Shift start and end times are held as strings, so any parsing or comparison of them
 * falls to the code that reads the entity.
 */
using System;
using FluentNHibernate.Mapping;
namespace RalleLor.DataSynchronization.Model
{
    internal class MOperationShiftMapping : ClassMap<MOperationShift>
    {
        public MOperationShiftMapping()
        {
            // The key must be set by the caller, because Assigned means NHibernate generates no
            // value.
            Id(x => x.ShiftID).Column("ShiftID").GeneratedBy.Assigned();
            Map(x => x.ShiftsType);
            Map(x => x.ShiftsStartTime);
            Map(x => x.ShiftsEndTime);
            Map(x => x.ShiftsDescription);
            Map(x => x.Active);
            Map(x => x.AddedBy);
            // Only AddedDate is given the datetime2 type. ApprovedDate and ModifyDate use the
            // default mapping for nullable DateTime.
            Map(x => x.AddedDate).CustomType("datetime2");
            Map(x => x.isApproved);
            Map(x => x.ApprovedDate);
            Map(x => x.ApprovedBy);
            Map(x => x.ModifyBy);
            Map(x => x.ModifyDate);
            Table("MOperationShift");
        }
    }
    public class MOperationShift
    {
        public virtual int ShiftID { get; set; }
        public virtual string ShiftsType { get; set;}
        public virtual string ShiftsStartTime { get; set; }
        public virtual string ShiftsEndTime { get; set; }
        public virtual string ShiftsDescription { get; set; }
        public virtual int Active { get; set; }
        public virtual int AddedBy { get; set; }
        public virtual DateTime? AddedDate { get; set; }
        public virtual int isApproved { get; set; }
        public virtual DateTime? ApprovedDate { get; set; }
        public virtual int ApprovedBy { get; set; }
        public virtual int ModifyBy { get; set; }
        public virtual DateTime? ModifyDate { get; set; }
    }
}
