/*
 * Maps vehicle sub-class master records onto the MClassesSub table with Fluent NHibernate. Every
 * entity property is virtual so NHibernate can build proxies of it. Each Map call without a Column
 * uses the property name as the column name.
 */
using System;
using FluentNHibernate.Mapping;
namespace RalleLor.DataSynchronization.Model
{
    public class MClassSubMapping : ClassMap<MClassSub>
    {
        public MClassSubMapping()
        {
            // SubClassID is the key and uses an assigned generator, so the caller sets it before
            // saving and the database does not produce it.
            Id(x => x.SubClassID).Column("SubClassID").GeneratedBy.Assigned();
            Map(x => x.Description);
            Map(x => x.ClassID);
            Map(x => x.ShortDescription);
            Map(x => x.MaxWeight);
            // The byte array is typed as varbinary(max) and given the largest length, so the
            // mapping puts no small limit on the image bytes.
            Map(x => x.ImageName).CustomSqlType("varbinary(max)").Length(Int32.MaxValue);
            Map(x => x.IsOverloaded);
            Map(x => x.VehicleHeight);
            Map(x => x.VehicleAxle);
            Map(x => x.Active);
            Map(x => x.AddedBy);
            Map(x => x.AddedDate);
            Map(x => x.isApproved);
            Map(x => x.ApprovedDate);
            Map(x => x.ApprovedBy);
            Map(x => x.ModifyBy);
            Map(x => x.ModifyDate);
            Map(x => x.ShortcutKey);
            Map(x => x.IsExempted);
            Map(x => x.IsfareRequired);
            Map(x => x.NextOverloadClassID);
            Table("MClassesSub");
        }
    }
    public class MClassSub
    {
        public virtual int SubClassID { get; set; }
        public virtual string Description { get; set; }
        public virtual int ClassID { get; set; }
        public virtual string ShortDescription { get; set; }
        public virtual int MaxWeight { get; set; }
        public virtual byte[] ImageName { get; set; }
        public virtual int IsOverloaded { get; set; }
        public virtual decimal VehicleHeight { get; set; }
        public virtual int VehicleAxle { get; set; }
        /// <summary>
        /// SubClassOrder has no Map call in the mapping above, so NHibernate neither loads nor
        /// stores it.
        /// </summary>
        public virtual int SubClassOrder { get; set; }
        public virtual int Active { get; set; }
        public virtual int AddedBy { get; set; }
        public virtual DateTime? AddedDate { get; set; }
        public virtual int isApproved { get; set; }
        public virtual DateTime? ApprovedDate { get; set; }
        public virtual int ApprovedBy { get; set; }
        public virtual int ModifyBy { get; set; }
        public virtual DateTime? ModifyDate { get; set; }

        public virtual string ShortcutKey { get; set; }
        public virtual int IsExempted { get; set; }
        public virtual int IsfareRequired { get; set; }
        public virtual int NextOverloadClassID { get; set; }

    }
}
