using FluentNHibernate.Mapping;
namespace RalleLor.DataSynchronization.Model
{
    /// <summary>
    /// Despite its name, this maps the Bank entity to table MBank with BankID as key; the MLanes
    /// class below has no mapping.
    /// </summary>
    internal class MLanesMapping:ClassMap<Bank>
    {
        public MLanesMapping()
        {
            Id(x => x.ID).Column("BankID").GeneratedBy.Assigned();
            Map(x => x.Description);
            Map(x => x.Active);
            Table("MBank");
        }
    }
    /// <summary>
    /// Not mapped to any table in this file; it only carries lane connection details.
    /// </summary>
    public class MLanes
    {
        public virtual int ProjectID { get; set; }
        public virtual int PlazaID { get; set; }
        public virtual int LaneID { get; set; }
        public virtual string LaneName { get; set; }
        public virtual string LaneIP { get; set; }
        public virtual string LaneDBName { get; set; }
    }
}
