/*
 * Combines download progress reported by several update controllers into one percentage. Each
 * controller's last byte count is stored, so its cumulative reports add only the difference to the
 * running total. TotalBytesToDownload is set from outside, and Reset clears the totals and the
 * per-controller counts before reuse.
 */
using Kjs.AppLife.Update.Controller;

using System;
using System.Collections.Generic;

namespace Jaltavio.Norvabex.UpdateManager
{
    public class DownloadProgressState
    {
        /// <summary>
        /// Holds the last DownloadedBytes value seen from each controller.
        /// </summary>
        private IDictionary<UpdateController, Int64> m_ControllerDownloads;
        #region Public Properties
        public Int64 TotalBytesToDownload { get; set; }
        private Int64 BytesDownloaded { get; set; }
        #endregion

        public DownloadProgressState()
        {
            m_ControllerDownloads = new Dictionary<UpdateController, long>();
        }

        #region Public Methods
        public Int32 PercentDownloaded
        {
            get
            {
                if (this.TotalBytesToDownload > 0)
                {
                    // For example, 750 of 1000 bytes gives 75. The cast truncates toward zero, and
                    // the result is capped at 100 when reported bytes exceed the total.
                    Int32 percent = (Int32)((Convert.ToDouble(this.BytesDownloaded) /
                        Convert.ToDouble(this.TotalBytesToDownload)) * 100);

                    if(percent > 100)
                    {
                        return 100;
                    }

                    return percent;
                }
                else
                {
                    return 0;
                }
            }
        }

        public void AddProgress(
            UpdateController sender,
            DownloadUpdateProgressChangedEventArgs e)
        {
            
            // DownloadedBytes is treated as cumulative, so a controller reporting 300 and then 500
            // adds 300 and then 200.
            if (m_ControllerDownloads.ContainsKey(sender))
            {
                this.BytesDownloaded += (e.DownloadedBytes - m_ControllerDownloads[sender]);
                m_ControllerDownloads[sender] = e.DownloadedBytes;
            }
            else
            {
                m_ControllerDownloads.Add(sender, e.DownloadedBytes);
                this.BytesDownloaded += e.DownloadedBytes;
            }
        }

        public void Reset()
        {
            this.TotalBytesToDownload = 0;
            this.BytesDownloaded = 0;
            m_ControllerDownloads.Clear();
        }
        #endregion


    }
}
