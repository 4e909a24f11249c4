// Stand-in for the valuation web service's data store: the users, companies, reports, valuation
// dates (data sets) and merge-field values the service keeps, read from a JSON data file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ValuationServer
{
    public class Seed
    {
        public int SessionMinutes { get; set; } = 30;
        public List<User> Users { get; set; } = new List<User>();
        public List<Company> Companies { get; set; } = new List<Company>();
        public List<Field> Fields { get; set; } = new List<Field>();
        public List<Report> Reports { get; set; } = new List<Report>();

        public static Seed Load(string path)
        {
            return JsonConvert.DeserializeObject<Seed>(File.ReadAllText(path));
        }
    }

    public class User
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CustomerID { get; set; }
        public int CustomersID { get; set; }
        public string DataSharing { get; set; }
    }

    public class Company
    {
        public int ProfitEntitiesID { get; set; }
        public int EntityID { get; set; }
        public string Name { get; set; }
        public int CustomersID { get; set; }
    }

    public class Field
    {
        public string Category { get; set; }
        public string Name { get; set; }
    }

    public class Report
    {
        public int ReportID { get; set; }
        public int ProfitEntitiesID { get; set; }
        public string ValuationType { get; set; }
        public List<DataSet> DataSets { get; set; } = new List<DataSet>();
    }

    public class DataSet
    {
        public int DataSetID { get; set; }
        public string ValuationDate { get; set; }
        public string DataSessionType { get; set; }
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, int[]> Charts { get; set; } = new Dictionary<string, int[]>();
    }

    public class SessionState
    {
        public string Guid { get; set; }
        public User User { get; set; }
        public System.DateTime Expires { get; set; }
        public string ProfitEntitiesID { get; set; } = "";
        public string EntityID { get; set; } = "";
        public string ReportID { get; set; } = "";
        public string DataSetID { get; set; } = "";
        public string ValuationType { get; set; } = "";
        public string DataSessionType { get; set; } = "";
    }
}
