/*
 * Maps plaza master records onto the MPlazas table with Fluent NHibernate. PlazaMapping registers
 * the key and the persisted columns, each named after its property. Plaza carries the values as
 * virtual properties so NHibernate can proxy it. The worker also reads this table directly with
 * SQL, selecting source plazas and using their ID, server IP address and code to drive master data
 * sync.
 */
using System;
using FluentNHibernate.Mapping;

namespace RalleLor.DataSynchronization.Model
{
    public class PlazaMapping: ClassMap<Plaza>
    {
        public PlazaMapping()
        {
            // PlazaID is the sole key and is caller-assigned, so each plaza ID must be unique in
            // this table regardless of ProjectID.
            Id(x => x.PlazaID).GeneratedBy.Assigned();
            Map(x => x.ProjectID);
            Map(x => x.PlazaCode);
            Map(x => x.Description);
            Map(x => x.ShortDescription);
            Map(x => x.PlazaName);
            Map(x => x.FromDist);
            Map(x => x.ToDist);
            Map(x => x.PlazaAddress);
            Map(x => x.ServerIPAddress);
            Map(x => x.Address);
            Map(x => x.Phone);
            Map(x => x.TotalLanes);
            Map(x => x.TotalUPLanes);
            Map(x => x.TotalDownLanes);
            Map(x => x.Latitude);
            Map(x => x.Longitude);
            Map(x => x.GeoCode);
            Map(x => x.PlazaLoc);
            Map(x => x.IsVartual);
            // IsSource and SIPCBPosition are int flags here. The worker's plaza query selects rows
            // where both equal 1 and orders them by PlazaID.
            Map(x => x.IsSource);
            Map(x => x.PlazaType);
            Map(x => x.PlazaUnder);
            Map(x => x.PlazaChaniesNo);
            Map(x => x.PlazaOwner);
            Map(x => x.OSIID);
            Map(x => x.SIPCBPosition);
            Map(x => x.OSIPlazaID);
            Map(x => x.PlazaOrder);
            Map(x => x.Distance);
            Map(x => x.PlazaDirection);
            Map(x => x.PlazaAPIPath);
            // The receipt logo is stored as varbinary(max) with the largest length, so the full
            // byte array is written without a short column limit.
            Map(x => x.ReceiptLogo).CustomSqlType("varbinary(max)").Length(Int32.MaxValue);
            Map(x => x.CPlazaID);
            Map(x => x.Active);
            Map(x => x.AddedBy);
            // The three audit timestamps carry the datetime2 type, and their nullable DateTime
            // properties let them stay empty.
            Map(x => x.AddedDate).CustomType("datetime2");
            Map(x => x.isApproved);
            Map(x => x.ApprovedDate).CustomType("datetime2");
            Map(x => x.ApprovedBy);
            Map(x => x.ModifyBy);
            Map(x => x.ModifyDate).CustomType("datetime2");
            Table("MPlazas");
        }
    }
    public class Plaza
    {
        public virtual int PlazaID { get; set; }
        public virtual int ProjectID { get; set; }
        public virtual string PlazaCode { get; set; }
        public virtual string Description { get; set; }
        public virtual string ShortDescription { get; set; }
        public virtual string PlazaName { get; set; }
        public virtual string FromDist { get; set; }
        public virtual string ToDist { get; set; }
        public virtual string PlazaAddress { get; set; }
        public virtual string ServerIPAddress { get; set; }
        public virtual string Address { get; set; }
        public virtual string Phone { get; set; }
        public virtual int TotalLanes { get; set; }
        public virtual int TotalUPLanes { get; set; }
        public virtual int TotalDownLanes { get; set; }
        /// <summary>
        /// Latitude, Longitude and Distance are decimals, so their precision comes from the column
        /// and not from floating-point rounding.
        /// </summary>
        public virtual decimal Latitude { get; set; }
        public virtual decimal Longitude { get; set; }
        public virtual string GeoCode { get; set; }
        /// <summary>
        /// AgencyCode has no Map call in PlazaMapping, so it is neither loaded from nor saved to
        /// MPlazas.
        /// </summary>
        public virtual string AgencyCode { get; set; }
        public virtual string PlazaLoc { get; set; }
        public virtual int IsVartual { get; set; }
        public virtual int IsSource { get; set; }
        public virtual string PlazaType { get; set; }
        public virtual string PlazaUnder { get; set; }
        public virtual string PlazaChaniesNo { get; set; }
        public virtual string PlazaOwner { get; set; }
        public virtual int OSIID { get; set; }
        public virtual int SIPCBPosition { get; set; }
        public virtual int OSIPlazaID { get; set; }
        public virtual int PlazaOrder { get; set; }
        public virtual decimal Distance { get; set; }
        public virtual int PlazaDirection { get; set; }
        public virtual string PlazaAPIPath { get; set; }
        public virtual Byte[] ReceiptLogo { get; set; }
        public virtual int CPlazaID { get; set; }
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
