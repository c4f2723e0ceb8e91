using System.Threading.Tasks;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundOutClass
	{
		[Cache]
		[ValidateParameters]
		[DefaultParameters(3)]
		public async Task<object> SuperFundOut(string currency, string ticker, string fromQuarterEnd,
			string toQuarterEnd)
		{
			var factName = "SuperFundOut";
			var urlFragment = "SuperFundOut";
			var factVariables = new FactVariables(factName);
			// Currency comes first here, and the insertion order is kept when the variables are
			// sent.
			factVariables.Add(nameof(currency), currency);
			factVariables.Add(nameof(ticker), ticker);
			factVariables.Add(nameof(fromQuarterEnd), fromQuarterEnd);
			factVariables.Add(nameof(toQuarterEnd), toQuarterEnd);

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
