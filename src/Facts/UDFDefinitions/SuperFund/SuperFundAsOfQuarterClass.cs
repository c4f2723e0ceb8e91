using System.Threading.Tasks;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;
using Common.Logging;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	internal class SuperFundAsOfQuarterClass
	{
		/// <summary>
		/// Every fact function follows the same steps: collect its named arguments, queue them
		/// through the batch runner, await the result and format it for Excel.
		/// </summary>
		[Cache]
		[ValidateParameters]
		public async Task<object> SuperFundAsOfQuarter(string quarterEnd)
		{
			// The fact name and the URL fragment are the same string, and the fact is requested by
			// that name.
			var factName = "SuperFundAsOfQuarter";
			var urlFragment = "SuperFundAsOfQuarter";
			var factVariables = new FactVariables(factName);
			factVariables.Add(nameof(quarterEnd), quarterEnd);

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
