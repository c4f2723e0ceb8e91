using System;
using System.Threading.Tasks;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundAvgBuyPriceClass
	{
		[Cache]
		[ValidateParameters]
		public async Task<object> SuperFundAvgBuyPrice(string currency, string fromQuarterEnd, string toQuarterEnd)
		{
			// Arguments are added in the order of the function's parameters, and each argument's
			// name is used as its key.
			var factName = "SuperFundAvgBuyPrice";
			var urlFragment = "SuperFundAvgBuyPrice";
			var factVariables = new FactVariables(factName);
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
