/*
 * Holds the state of one batch run: session and owner details, the registry of named contexts and
 * parameters that releases read and change, an optional message listener, and the run's export
 * folder. The folder and its zip are named from company, user and the UTC time the object was
 * created, under a base directory taken from app settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

using AlneDex.BatchInput.Common.Entities;
using AlneDex.BatchInput.Common.Interfaces;
using Fenlalio.CommonLibrary.BusinessTransactions;
using Fenlalio.CommonLibrary.Entities;
using Fenlalio.CommonLibrary.Helpers;
using Fenlalio.CommonLibrary.Listeners;
using Fenlalio.CommonLibrary.Session;

namespace AlneDex.BatchInput.Common.Process
{
    public class BatchInputProcessInfo
    {
        /// <summary>
        /// Captured once when the object is created, so every folder and zip name this instance
        /// builds later is the same.
        /// </summary>
        private DateTime startDate = DateTime.UtcNow;
        /// <summary>
        /// Concatenated directly with the folder name, so any trailing separator has to be part of
        /// the setting itself.
        /// </summary>
        private string baseDir = ConfigurationManager.AppSettings["MagicBucket"];

        private Dictionary<string, IContext> _currentContexts;
        private Dictionary<string, BaseEntityToSerialize> _aggregatedEntitiesToExport;

        private IListener _listener;

        public ApplicationInfo ApplicationInfo { get; set; }
        public SessionInfo SessionInfo { get; set; }
        public ProcessInfo ProcessInfo { get; set; }
        public Dictionary<string, IContext> CurrentContexts
        {
            get
            {
                // Created on first read, so callers can add entries without setting the registry
                // up; the other lazy dictionaries below work the same way.
                if (_currentContexts == null)
                {
                    _currentContexts = new Dictionary<string, IContext>();
                }

                return _currentContexts;
            }
        }
        public Dictionary<string, BaseEntityToSerialize> AggregatedEntitiesToExport
        {
            get
            {
                if (_aggregatedEntitiesToExport == null)
                {
                    _aggregatedEntitiesToExport = new Dictionary<string, BaseEntityToSerialize>();
                }

                return _aggregatedEntitiesToExport;
            }
        }

        public IListener Listener { get { return _listener; } set { _listener = value; } }

        public Dictionary<string, IBatchInputParameter> _currentParameters;

        public Dictionary<string, IBatchInputParameter> CurrentParameters
        {
            get
            {
                if (_currentParameters == null)
                {
                    _currentParameters = new Dictionary<string, IBatchInputParameter>();
                }

                return _currentParameters;
            }
        }

        public string ExportedZipFilePath { get; private set; }

        /// <summary>
        /// Recomputed on every read through BuildDirName, so it always matches the zip name.
        /// </summary>
        public string ProcessExportDir { get { return this.buildProcessExportBaseDir(); } }
        public bool HasExportedFile {
            get
            {
                // True only when the folder exists and holds at least one file or subfolder; a
                // missing or empty folder gives false.
                return Directory.Exists(this.buildProcessExportBaseDir())
                    && Directory.GetDirectories(this.buildProcessExportBaseDir()).Length + Directory.GetFiles(this.buildProcessExportBaseDir()).Length > 0;
            }
        }

        /// <summary>
        /// Parallel to OwnerTypes: Owners[i] is of type OwnerTypes[i].
        /// </summary>
        public string[] _owners;
        public string[] Owners
        {
            get
            {
                return _owners;
            }
            set
            {
                _owners = value;
            }
        }

        public string[] _ownerTypes;
        public string[] OwnerTypes
        {
            get
            {
                return _ownerTypes;
            }
            set
            {
                _ownerTypes = value;
            }
        }

        public string UserCode { get; set; }

        public string CompanyCode { get; set; }

        /// <summary>
        /// Company and user are stored on SessionInfo, which the folder name is built from, and as
        /// UserCode and CompanyCode.
        /// </summary>
        public BatchInputProcessInfo(string companyCode, string userCode, IListener listener)
        {
            UserCode = userCode;
            CompanyCode = companyCode;

            SessionInfo = new SessionInfo
            {
                ResponsibleUser = userCode,
                LoggedCompanyCode = companyCode
            };

            Listener = listener;
        }

        /// <summary>
        /// Runs the three-argument constructor first, so the session is set before owners, process
        /// and application info are stored.
        /// </summary>
        public BatchInputProcessInfo(string company, string user, IListener listener, string[] owners, string[] ownerTypes, ProcessInfo pInfo, ApplicationInfo aInfo)
            : this(company, user, listener)
        {
            Owners = owners;
            OwnerTypes = ownerTypes;
            ProcessInfo = pInfo;
            ApplicationInfo = aInfo;
        }

        public void Write(string message)
        {
            // Messages are dropped when no listener is set.
            if (Listener != null)
            {
                Listener.Write(message);
            }
        }

        public string ZipExportedFiles()
        {
            // The zip is placed beside the export folder, under the same name plus ".zip", and its
            // path is kept in ExportedZipFilePath.
            this.ExportedZipFilePath = baseDir + this.BuildDirName() + ".zip";
            ZIPHelper.CompressDirectory(this.ProcessExportDir, this.ExportedZipFilePath);
            return this.ExportedZipFilePath;
        }

        private string buildProcessExportBaseDir()
        {
            // Trailing separator lets relative export paths be appended directly.
            return string.Format("{0}{1}{2}", baseDir, this.BuildDirName(), Path.DirectorySeparatorChar);
        }

        private string BuildDirName()
        {
            // Produces company_user_dd_MM_yyyy_HH_mm_ss with two-digit fields and a 24-hour clock;
            // changing SessionInfo after construction changes the name.
            return string.Format("{0}_{1}_{2}", this.SessionInfo.LoggedCompanyCode, this.SessionInfo.ResponsibleUser, this.startDate.ToString("dd_MM_yyyy_HH_mm_ss"));
        }
    }
}
