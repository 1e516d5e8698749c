/*
 * Holds the audit record that the data layer's OperationalTransaction.Add writes column for
 * column, plus an operation type enum with one member.
 */
using System;

namespace QuasaLia.WAModel.Management
{
    public enum OperationType
    {
        ProjectMaintenance
    }

    /// <summary>
    /// One audit row of an operator's change.
    /// </summary>
    public class OperationalTransaction
    {
        public string LoginName { get; set; }
        public string OperationType { get; set; }
        public string OperationDescription { get; set; }
        public string OperationResult { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
