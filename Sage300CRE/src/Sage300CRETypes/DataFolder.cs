/*
 * Pairs a company name with its data folder path; both are set once by code in this assembly and
 * are read-only.
 */
namespace BrineTia.BuyOut.PlugIns.Sage300CRETypes {
	public class DataFolder {

		private string mCompanyName;
		private string mDataFolder;

		internal DataFolder(string companyName, string dataFolder) {
			mCompanyName = companyName;
			mDataFolder = dataFolder;
		}

		public string CompanyName {
			get {
				return mCompanyName;
			}
		}

		public string FolderPath {
			get {
				return mDataFolder;
			}
		}
	}
}
