/*
 * Plain data classes for the API, holding login credentials, the login reply with its identifiers
 * or error message, and the session variables for the selected entity, report and data set.
 */
using System;

namespace SeldaNix.Helpers.api
{
  public class UserCredentials
  {
    public string UserName { get; set; }
    public string Password { get; set; }
  }

  public class LoginResponse
  {
    public string Guid { get; set; }
    public string CustomerID { get; set; }
    public int CustomersID { get; set; }
    public string DataSharing { get; set; }
    public string ErrorMessage { get; set; }
  }

  /// <summary>
  /// Every member here is a string, the identifier fields included.
  /// </summary>
  public class SessionVariables
  {
    public string ProfitEntitiesID { get; set; }

    public string EntityID { get; set; }

    public string ReportID { get; set; }

    public string DataSetID { get; set; }

    public string ValuationType { get; set; }

    public string DataSessionType { get; set; }
  }

}
