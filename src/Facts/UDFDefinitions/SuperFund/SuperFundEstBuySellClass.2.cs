using System.Threading.Tasks;
using ExcelDna.Integration;
using Newtonsoft.Json;
using RalvoNor.Addin.Excel.ApiClient;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundEstBuySellClass
	{
		[Cache]
		[ValidateParameters]
		[DefaultParameters(2)]
		public async Task<object> SuperFundEstBuySell(string ticker, string currency,
			string fromQuarterEnd, string toQuarterEnd)
		{
			var factName = "SuperFundEstBuySell";
			var urlFragment = "SuperFundEstBuySell";
			var factVariables = new FactVariables(factName);
			factVariables.Add(nameof(ticker), ticker);
			factVariables.Add(nameof(currency), currency);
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
