/*
 * Reads a plain comma-separated file into a grid of strings, with the header row first. There is
 * no quoting support: a line containing a double quote is logged and skipped. Reading ends at end
 * of file or at the first empty line. Data rows that are entirely blank are dropped, and every
 * kept row is cut to the header's width. DebugOutputGrid logs such a grid for inspection.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Assets.Script.Plugin.StaticSync
{
    public class CsvFileAccess
    {
        public CsvFileAccess()
        {
        }

        //just for debug
        public static void DebugOutputGrid(List<List<string>> data)
        {
            string str1 = string.Empty;
            for (int i = 0; i < data.Count; ++i)
            {
                for (int j = 0; j < data[i].Count; ++j)
                {
                    str1 += data[i][j];
                    str1 += ",";
                }
                str1 += "\n";
            }
            UnityEngine.Debug.Log("line " + data.Count + ",column " + (data.Count > 0 ? data[0].Count : 0));
            UnityEngine.Debug.Log(str1);
        }

        /// <summary>
        /// The caller's list is cleared first and then filled in place, so it must not be null.
        /// Returns true only when no exception was raised. On failure, data keeps the rows that
        /// were added before the error.
        /// </summary>
        public static bool OpenCsvFile(string filePath, ref List<List<string>> data)
        {
            bool isSuccess = false;
            data.Clear();
            FileStream fs = null;
            StreamReader sr = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fs);

                //temp for read  
                string strLine = string.Empty;
                string[] strData = null;
                //temp for read 

                string[] headerStrArr = null;
                int columnCount = 0;
                bool isReadHead = true;

                // The loop ends on an empty line as well as at end of file, so rows that follow a
                // blank line are never read.
                while (!string.IsNullOrEmpty(strLine = sr.ReadLine()))
                {
                    // This check runs before the header step, so a quoted first line is skipped
                    // and the next line becomes the header.
                    if (strLine.Contains("\""))
                    {
                        UnityEngine.Debug.LogError("don't have \"\" in csv file " + filePath);
                        continue;
                    }
                    if (isReadHead)
                    {
                        isReadHead = false;
                        headerStrArr = strLine.Split(',');//get the header
                                                          //get the header count(how many column we have) of this
                        columnCount = 0;
                        List<string> tmpHead = new List<string>();
                        for (int i = 0; i < headerStrArr.Length; ++i)
                        {
                            if (!string.IsNullOrEmpty(headerStrArr[i]))
                            {
                                ++columnCount;
                                tmpHead.Add(headerStrArr[i]);
                            }
                            else
                            {
                                break;
                            }
                        }
                        data.Add(tmpHead);
                    }
                    else
                    {
                        strData = strLine.Split(',');
                        // A line such as ",,," splits into empty cells only and is skipped without
                        // adding a row.
                        bool isNullList = true;
                        for (int i = 0; i < strData.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(strData[i]))
                            {
                                isNullList = false;
                                break;
                            }
                        }
                        if (isNullList)
                        {
                            continue;
                        }
                        List<string> tmpList = new List<string>();

                        // Extra cells past columnCount are dropped. A row with fewer cells than
                        // the header throws IndexOutOfRangeException, which the catch below turns
                        // into a false result.
                        for (int i = 0; i < columnCount; ++i)
                        {
                            tmpList.Add(strData[i]);
                        }
                        data.Add(tmpList);
                    }
                }
                isSuccess = true;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex.ToString());
            }
            finally
            {
                // Closing here runs on both the success and the exception path, so the file handle
                // is released either way.
                if (null != sr)
                {
                    sr.Close();
                }
                if (null != fs)
                {
                    fs.Close();
                }
            }
            return isSuccess;
        }

    }

}
