/*
 * Handles an unhandled request error. A 404 HttpException is answered with status 404 and the
 * theme's Error404.htm, or a fixed fallback text if that file is absent. Any other error is
 * unwrapped to its innermost exception and appended, with request details, to a daily log under
 * Errors. It is then answered with Error500.htm or a fixed text. Both paths read the current
 * HttpContext, so Save must run inside a request.
 */
using System;
using System.IO;
using System.Web;

namespace Melleto.Core
{
    public class FunERR {
        public void Save(Exception sError) {
            HttpException oError = sError as HttpException;
            HttpResponse oResponse = HttpContext.Current.Response;
            string fileName;
            // The code is read from the outer exception before GetBaseException below unwraps it,
            // because the base exception may no longer be the HttpException.
            if (oError != null && oError.GetHttpCode() == 404) {
                fileName = Path.Combine(Path.Combine(SiteDat.Router, "Themes"), "Error404.htm");
                // Clearing drops any partial output the failed page already buffered, so only the
                // error page is sent.
                oResponse.Clear();
                oResponse.StatusCode = 404;
                if (File.Exists(fileName))
                    oResponse.TransmitFile(fileName);
                else
                    oResponse.Write("页面不存在");
                oResponse.End();
                return;
            }
            sError = sError.GetBaseException();
            // One folder per month and one file per day: the folder is month_ plus the two-digit
            // year and month, and the file is Err_ plus the four-digit year, month and day.
            string logDir = Path.Combine(Path.Combine(SiteDat.Router, "Errors"), "month_" + DateTime.Now.ToString("yyMM"));
            if (!Directory.Exists(logDir))
                Directory.CreateDirectory(logDir);
            string logName = String.Format("Err_{0}.txt", DateTime.Now.ToString("yyyyMMdd"));
            string logFile = Path.Combine(logDir, logName);
            // Shared, so an error logged by another request at the same time does not block this one.
            StreamWriter objWriter = new StreamWriter(new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
            objWriter.WriteLine("\r\n========== {0} ==========", DateTime.Now.ToString("HH:mm:ss"));
            objWriter.WriteLine("URL: {0}", HttpContext.Current.Request.Url.ToString());
            objWriter.WriteLine("UIP: {0}", HttpContext.Current.Request.UserHostAddress);
            objWriter.WriteLine("AGE: {0}", HttpContext.Current.Request.UserAgent);
            objWriter.WriteLine("MSG: {0}", sError.Message);
            objWriter.WriteLine("STC:\r\n{0}", sError.StackTrace);
            objWriter.WriteLine("=====================");
            objWriter.Flush();
            objWriter.Close();
            fileName = Path.Combine(Path.Combine(SiteDat.Router, "Themes"), "Error500.htm");
            oResponse.Clear();
            if (File.Exists(fileName))
                oResponse.TransmitFile(fileName);
            else
                oResponse.Write("系统发生错误");
            oResponse.End();
        }
    }
}
