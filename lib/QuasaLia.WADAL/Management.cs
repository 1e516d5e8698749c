/*
 * Stores one audit row per Add call: the model's six fields go, in column order, as @p0 to @p5
 * into a single INSERT through DbHelper.Execute.
 */
namespace QuasaLia.WADAL.Management
{
    public class OperationalTransaction
    {
        public void Add(WAModel.Management.OperationalTransaction model)
        {
            DbHelper.Execute("INSERT INTO OperationalTransaction (LoginName, OperationType, OperationDescription, OperationResult, CreatedBy, CreateTime)"
                + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                model.LoginName, model.OperationType, model.OperationDescription, model.OperationResult, model.CreatedBy, model.CreateTime);
        }
    }
}
