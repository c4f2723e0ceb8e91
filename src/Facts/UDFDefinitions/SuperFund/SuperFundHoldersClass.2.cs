using System.Threading.Tasks;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundHoldersClass
	{
		[Cache]
		[ValidateParameters]
		[DefaultParameters(3)]
		public async Task<object> SuperFundHolders(string currency, string fromQuarterEnd,
			string toQuarterEnd, string type)
		{
			var factName = "SuperFundHolders";
			var urlFragment = "SuperFundHolders";
			var factVariables = new FactVariables(factName);
			factVariables.Add(nameof(currency), currency);
			factVariables.Add(nameof(fromQuarterEnd), fromQuarterEnd);
			factVariables.Add(nameof(toQuarterEnd), toQuarterEnd);
			factVariables.Add(nameof(type), type);

			var output = FactHelper.CheckAndFormatForExcel(
				await FactHelper.GetData(
					FactUdf.BatchRunner.GetActionBlock(FactHelper.GetData,
						urlFragment,
						factVariables)
				)
			);
			return output;
		}
	}
}
