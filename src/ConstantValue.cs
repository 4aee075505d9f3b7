/*
 * Defines the numeric table codes kept in DTSLTablesList.TableValue and, per table, the name of
 * the column the sync and history code reads. OperationTable gives every table its code.
 * MasterDataID reuses three of those codes for the tables handled through the lane's procedures.
 * The small nested classes each hold one column-name constant. The enums are stored as integers,
 * so a code's meaning depends on member order.
 */
namespace RalleLor.DataSynchronization
{
    /// <summary>
    /// Table codes stored in DTSLTablesList.TableValue, and the column names that the sync and
    /// history code reads from each table.
    /// </summary>
    public class ConstantValue
    {
        /// <summary>
        /// Only project has an explicit value, and every later member is one more than the one
        /// before. So plaza is 2, vehiclesubclass is 5, shift is 9 and laneconfigration is 29.
        /// Inserting, removing or reordering members renumbers every code after that point, and
        /// existing TableValue rows would then point at other tables.
        /// </summary>
        public enum OperationTable
        {
            /// <summary>
            /// Codes start at 1, so 0 is never a valid table code.
            /// </summary>
            project = 1,
            plaza,
            fasTag,
            vehicleclass,
            vehiclesubclass,
            bankname,
            lanecomponentid,
            laneconfigdetails,
            shift,
            paymentmeans,
            paymentmethod,
            posbinding,
            operationtype,
            lanemode,
            lanesetup,
            incidentalert,
            receiptmessage,
            wimconfiguration,
            pbvl,
            districtvl,
            exemptionvl,
            exemption,
            receiptbodylabel,
            userinfo,
            fare,
            denomination,
            osilanelist,
            osimappinglist,
            laneconfigration
        }

        /// <summary>
        /// Tables copied row by row through the lane's procedures; same codes as OperationTable.
        /// </summary>
        public enum MasterDataID
        {
            /// <summary>
            /// Each value is taken from OperationTable rather than written as a number. This makes
            /// Plaza 2, SubClass 5 and Shift 9, and they keep matching if the codes are ever
            /// renumbered.
            /// </summary>
            Plaza = OperationTable.plaza,
            SubClass = OperationTable.vehiclesubclass,
            Shift = OperationTable.shift
        }

        /// <summary>
        /// The values are const strings, which the compiler copies into every assembly that uses
        /// them. Renaming a column therefore needs those callers rebuilt as well.
        /// </summary>
        public class ProjectTable { public const string ProjectID = "ProjectID"; }
        public class PlazaTable { public const string PlazaID = "PlazaID"; }
        public class FasTagTable { public const string FasTagID = "FasTagID"; }
        public class VehicleClassTable { public const string ClassID = "ClassID"; }
        public class VehicleSubClassTable { public const string SubClassID = "SubClassID"; }
        public class BankNameTable { public const string AcqBankID = "AcqBankID"; }
        public class LaneComponentID { public const string TollLaneID = "TollLaneID"; }
        public class LaneConfigurationDetails { public const string LaneConfigDtlID = "LaneConfigDtlID"; }
        public class ShiftTable { public const string ShiftID = "ShiftID"; }
        public class PymentMeansTable { public const string PaymentMeansID = "PaymentMeansID"; }
        public class PaymentMatchodTable { public const string PMethodID = "PMethodID"; }
        public class PosBindingTable { public const string MPMCID = "MPMCID"; }
        public class LaneModeTable { public const string LaneOptModeID = "LaneOptModeID"; }
        public class LaneSetupTable { public const string LaneOPMID = "LaneOPMID"; }
        public class IncidentTable { public const string LIncidentID = "LIncidentID"; }
        public class ReceiptMessageTable { public const string MessageID = "MessageID"; }
        public class WimConfigurationTable { public const string WimConfigID = "WimConfigID"; }
        public class PBVLTable { public const string PBVLID = "PBVLID"; }
        public class DistrictVLTable { public const string DistrictRegID = "DistrictRegID"; }
        public class ExemptionVLTable { public const string ExemptionRegID = "ExemptionRegID"; }
        public class ExemptionTable { public const string ExemptionID = "ExemptionID"; }
        public class ReceiptBodyLabelTable { public const string ReceiptBodyLabelID = "ReceiptBodyLabelID"; }
        public class UserInfoTable { public const string UserInfoID = "UserInfoID"; }
        public class FareTable { public const string FareID = "FareID"; }
        public class DenominationTable { public const string DeniminationID = "DeniminationID"; }
        public class OSITable { public const string OSIID = "OSIID"; }
        /// <summary>
        /// Unlike its neighbours, this class names a ShiftCreationNo column, not an ID column.
        /// </summary>
        public class LaneConfiguration { public const string ShiftCreationNo = "ShiftCreationNo"; }
    }
}
