/*
 * Holds the state of one import or extraction run behind IImportContext: the calling application
 * name, class and object IDs, file and folder lists, option arrays, link-file IDs, structural
 * files, flags, and free-form properties and parameters. Most values are exposed twice, as a
 * property and as a Get/Set method pair over the same field, so either path sees the other's
 * writes. The temp folder, raw ID and application name are computed on first read and cached. The
 * extraction options are parsed again from the check options on every read. The array and
 * dictionary property setters ignore null, while SetOptions, SetDocTypeOptions, SetCheckOptions
 * and SetSelectFolders store null as given.
 */
using SYDATO.Import.Interface;
using SYDATO.Import.Log;
using Interop.ExtractBaseClassLib;
using JsonConfig;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SYDATO.Import.Common
{
    public class ImportContextClass : IImportContext
    {
        /// <summary>
        /// An empty string marks the path as not yet computed, and GetStructuralfileTemp fills and
        /// caches it.
        /// </summary>
        private string structuralfileTemp = "";
        /// <summary>
        /// Stays empty until a raw ID is first read, and RawId and GetRawID share it.
        /// </summary>
        private string rawid = "";
        private string _JsonstrCadFileInfo;
        private string appName;
        private string methodName;
        private uint classID;
        private int objectID;
        private uint docClassID;
        private string[] filenames;
        private string[] options;
        private string[] doctypeoptions;
        private string[] checkoptions;
        private object m_SelectObj;
        private string[] selectFolders;
        private string[] folders;
        private object[] caxobjs;
        private bool ifonlystructfile;
        /// <summary>
        /// Created with the instance and never null afterwards, since the PropertyDic setter
        /// ignores null.
        /// </summary>
        private Dictionary<string, object> propertyDic = new Dictionary<string, object>();
        /// <summary>
        /// Maps a link file name to a two-item array, with the object ID at index 0 and the class
        /// ID at index 1. It is never null for the same reason as propertyDic.
        /// </summary>
        private Dictionary<string, int[]> linkFilesInfo = new Dictionary<string, int[]>();
        /// <summary>
        /// 缓存路径。
        /// </summary>
        /// <returns></returns>
        public string GetStructuralfileTemp()
        {
            if (this.structuralfileTemp == "")
            {
                // The path sits under the root of the drive that holds the common application
                // data (C:\ProgramData on Windows), so it resolves to C:\Users\Public\SYDATO\Extract.
                string structuralfileTemp = Path.Combine(Directory.GetDirectoryRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)), "Users/Public/SYDATO/Extract", "");
                // CreateDirectory also creates any missing parent folders, so this one check is
                // enough.
                if (!Directory.Exists(structuralfileTemp))
                {
                    Directory.CreateDirectory(structuralfileTemp);
                }
                // Cached so the drive lookup and existence check run once per instance, which
                // means a later deletion of the folder is not detected.
                this.structuralfileTemp = structuralfileTemp;
            }
            return this.structuralfileTemp;
        }


        /// <summary>
        /// The first read creates a GUID and keeps it. Assigning null or an empty string makes the
        /// next read create a new one.
        /// </summary>
        public string RawId
        {
            get
            {
                if (string.IsNullOrEmpty(this.rawid))
                {
                    this.rawid = Guid.NewGuid().ToString();
                }
                return this.rawid;
            }
            set { this.rawid = value; }
        }

        public string JsonstrCadFileInfo 
        { 
            get { return this._JsonstrCadFileInfo; } 
            set { this._JsonstrCadFileInfo = value; } 
        }
        /// <summary>
        /// Uses the same backing field as JsonstrCadFileInfo, and the string is stored as given and
        /// never parsed here.
        /// </summary>
        public string GetJsonstrCadFileInfo()
        {
            return this.JsonstrCadFileInfo;
        }
        public void SetJsonstrCadFileInfo(string tmpJsonstrCadFileInfo)
        {
            this.JsonstrCadFileInfo = tmpJsonstrCadFileInfo;
        }
        /// <summary>
        ///   manager passgin with IExtraction.properties parameter appName then get             
        ///   appName ,else initialize 
        /// </summary>
        public string AppName 
        {
            get 
            {
                // Loads only while the name is null or empty. After the first read, the cached
                // value, or one set through the setter or SetAppName, is kept.
                if (this.appName == null || this.appName == "")
                {
                    this.appName = "SydatoVault";
                    // Looks for appname.json in the path jsonbase builds for Extract/Config, and
                    // when that file is absent the built-in default stays.
                    string appNameFilePath = jsonbase.GetEapCommAppCfgDIR(@"Extract/Config", "appname.json", "addon");
                    if (File.Exists(appNameFilePath))
                    {
                        string content = File.ReadAllText(appNameFilePath);
                        // The whole file, trimmed of surrounding white space, becomes the name. A
                        // file holding only white space falls back to the default below.
                        this.appName = content.Trim();
                        if (string.IsNullOrEmpty(this.appName))
                        {
                            appName = "SydatoVault";
                        }
                    }
                }
                if (string.IsNullOrEmpty(this.appName))
                {
                    return "caxavault";
                }
                return this.appName; 
            }
            set { this.appName = value; }
        }

        public string MethodName 
        {
            get { return this.methodName; }
            set { this.methodName = value; }
        }
        public uint ClassID
        {
            get { return this.classID; }
            set { this.classID = value; }
        }
        public int ObjectID
        {
            get { return this.objectID; }
            set { this.objectID = value; }
        }
        public uint DocClassID
        {
            get { return this.docClassID; }
            set { this.docClassID = value; }
        }
        public string[] FileNames
        {
            get { return this.filenames; }
            set { this.filenames = value; }
        }
        /// <summary>
        /// The setter ignores null, so this property cannot clear the options, while SetOptions can
        /// because it assigns directly.
        /// </summary>
        public string[] Options
        {
            get { return this.options; }
            set
            {
                if (value != null)
                {
                    this.options = value;
                }
            }
        }

        public string[] DoctypeOptions
        {
            get { return this.doctypeoptions; }
            set
            {
                if (value != null)
                {
                    this.doctypeoptions = value;
                }
            }
        }
        public string[] CheckOptions
        {
            get { return this.checkoptions; }
            set
            {
                if (value != null)
                {
                    this.checkoptions = value;
                }
            }
        }
        /// <summary>
        /// The dictionary is handed out by reference, so changes made through it are seen by
        /// GetProperty and SetProperty.
        /// </summary>
        public Dictionary<string, object> PropertyDic
        { 
            get { return this.propertyDic; }
            set
            {
                if (value != null)
                {
                    this.propertyDic = value;
                }
            }  
        }

        /// <summary>
        /// The selected object is stored and returned as is, with no type check.
        /// </summary>
        public object GetSelectObj()
        {
            return this.m_SelectObj;
        }
        public void SetSelectObj(object Value)
        {
            this.m_SelectObj = Value;
        }
        
        public string[] SelectFolders
        {
            get { return this.selectFolders; }
            set
            {
                if (value != null)
                {
                    this.selectFolders = value;
                }
            }
        }
        public string[] Folders
        {
            get { return this.folders; }
            set
            {
                if (value != null)
                {
                    this.folders = value;
                }
            }
        }
        /// <summary>
        /// Like propertyDic, the whole dictionary may be replaced, but a null assignment is
        /// ignored.
        /// </summary>
        public Dictionary<string, int[]> LinkFilesInfo
        {
            get { return this.linkFilesInfo; }
            set
            {
                if (value != null)
                {
                    this.linkFilesInfo = value;
                }
            }
        }

        public bool IfOnlyStructFile
        {
            get { return this.ifonlystructfile; }
            set { this.ifonlystructfile = value; }
        }

        /// <summary>
        /// Holds either an ExPropertys passed in directly or one built by SetStructuralFileList
        /// from name;value strings.
        /// </summary>
        private ExPropertys _StructuralFileList = null;
        
        /// <summary>
        /// 结构化文件
        /// </summary>
        public Dictionary<string, string> StructuralFile
        {
            // A new dictionary is built on each read, so edits to the result do not reach the
            // stored list.
            get 
            {
                // Null, not an empty dictionary, tells the caller that no structural list was set
                // or that it was cleared.
                if (_StructuralFileList == null)
                {
                    return null;
                }
                Dictionary<string, string> result = new Dictionary<string, string>();
                uint count = _StructuralFileList.GetCount();
                for (int i = 0; i < count; i++)
                {
                    ExProperty properties = _StructuralFileList.GetPropertyValueByIndex((uint)i);
                    string value = properties.GetValue();
                    string key = properties.GetName();
                    // Entries with an empty name or value are dropped, and on a duplicate name the
                    // first one wins. For example, (a,x), (a,y), (b,"") yields only a=x.
                    if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(key) && (!result.ContainsKey(key)))
                    {
                        result.Add(key, value);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Writes the same _isCheckin field as IsCheckin, so both report the last value set by
        /// either.
        /// </summary>
        public void SetCheckinstate(bool isCheckin)
        {
            _isCheckin = isCheckin;
        }
        public bool GetCheckinstate()
        {
            return _isCheckin;
        }

        /// <summary>
        /// The filter, check-in and lot-input flags all start false.
        /// </summary>
        bool _ifFileFilter=false;
        /// <summary>
        /// 文件过滤标识
        /// </summary>
        public bool IfFileFilter
        {
            get { return _ifFileFilter; }
            set { _ifFileFilter = value; }
        }

        bool _isCheckin = false;

        /// <summary>
        /// 是否自动检入
        /// </summary>
        public bool IsCheckin
        {
            get { return _isCheckin; }
            set { _isCheckin = value; }
        }

        bool _isLotInputDrawing = false;

        /// <summary>
        /// 批量入库标识
        /// </summary>
        public bool IsLotInputDrawing
        {
            get { return _isLotInputDrawing; }
            set { _isLotInputDrawing = value; }
        }
        /// <summary>
        /// 设置批量入库模式
        /// </summary>
        /// <param name="isLotInputDrawing"></param>
        public void SetLotInputDrawingState(bool isLotInputDrawing)
        {
            _isLotInputDrawing = isLotInputDrawing;
        }
        /// <summary>
        /// 获取批量入库标识
        /// </summary>
        /// <returns></returns>
        public bool GetLotInputDrawingState()
        {
            return _isLotInputDrawing;
        }

        string _appFileType;
        string _checkinInformation;
        /// <summary>
        ///应用程序文件类型
        /// </summary>
        public string AppFileType
        {
            get { return _appFileType; }
            set { _appFileType = value; }
        }
        /// <summary>
        /// 检入说明信息
        /// </summary>
        public string CheckinInformation
        {
            get { return _checkinInformation; }
            set { _checkinInformation = value; }
        }
        /// <summary>
        /// 设置结构化文件
        ///  xmlcollection:str[] 传入的格式：文件名;true/false
        ///  xmlcollection:ExPropertys 传入的：文件集合
        /// </summary>
        /// <param name="xmlcollection"></param>
        public void SetStructuralFileList(object xmlcollection)
        {
            // Null clears the list, and an argument that is neither ExPropertys nor string[]
            // leaves the current list unchanged.
            if (xmlcollection == null)
            {
                _StructuralFileList =null;
                return;
            }
            if (xmlcollection is ExPropertys)
            {
                // The passed object is kept by reference, so later changes to it show in
                // StructuralFile.
                _StructuralFileList = xmlcollection as ExPropertys;
                return;
            }
            if (xmlcollection is string[])
            {
                // For a string array, each item is "name;value". Empty pieces are removed before
                // the length check, so "a;;b" yields name "a" and value "b", and an item without a
                // value is skipped.
                // The collection is the managed class, not the COM class by its CLSID.
                ExPropertys tmpPropertys = new ExPropertysClass();
                foreach (string item in xmlcollection as string[])
                {
                    var items = item.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length < 2)
                    {
                        continue;
                    }
                    // Only the first two pieces are used, so "a;b;c" stores name a with value b.
                    object tmpvalue = items[1];
                    tmpPropertys.AddPropertyOrig(items[0], ref tmpvalue);
                }
                // The new list replaces the old one wholesale, even when no item produced an
                // entry.
                _StructuralFileList = tmpPropertys;
            }
        }
        /// <summary>
        /// 获取结构化文件
        /// </summary>
        /// <returns></returns>
        public object GetStructuralFileList()
        {
            return _StructuralFileList;
        }


        /// <summary>
        /// Follows the same lazy rule and uses the same field as RawId, so both return one GUID for
        /// the run.
        /// </summary>
        public string GetRawID()
        {
            if (string.IsNullOrEmpty(this.rawid))
            {
                this.rawid = Guid.NewGuid().ToString();
            }
            return this.rawid;
        }
        /// <summary>
        /// Goes through AppName, so calling this can read appname.json on first use.
        /// </summary>
        public string GetAppName()
        {
            return AppName;
        }
        public uint GetClassID()
        {
            return this.classID;
        }
        public uint GetDocClassID()
        {
            return this.docClassID;
        }
        public string[] GetFileNames()
        {
            return this.filenames;
        }
        public string GetMethodName()
        {
            return this.methodName;
        }
        public int GetObjectID()
        {
            return this.objectID;
        }
        public string[] GetOptions()
        {
            return this.options;
        }
        public string[] GetDocTypeOptions()
        {
            return this.doctypeoptions;
        }
        public string[] GetCheckOptions()
        {
            return this.checkoptions;
        }

        /// <summary>
        /// Holds the last successful parse and keeps that value when a later parse throws.
        /// </summary>
        private Dictionary<string, string> _extractOPs = null;
        /// <summary>
        /// 数据提取配置项
        /// </summary>
        public Dictionary<string, string> extractOPs
        {
            get
            {
                // Parsed again from the check options on every read, so a later SetCheckOptions
                // takes effect at once.
                try
                {
                    OptionHelper opHelper = new OptionHelper();
                    _extractOPs = opHelper.AnalyzeExtractOptions(this.GetCheckOptions());
                }
                catch (Exception ex)
                {
                    // The failure is logged, not thrown. The getter then returns the earlier
                    // result, which is null if no parse has succeeded.
                    string logFormat = string.Format("Class：{0} mothde：{1} Err： {2}", "ImportContextClass", "extractOPs", ex.Message);
                    CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), logFormat);
                }
                return _extractOPs;
            }
        }
        /// <summary>
        /// 根据Key获取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetExtractOPsbyKey(string key)
        {
            // The default "0" applies when the options are null or lack the key.
            string result = "0";
            // Each mention of extractOPs parses the options again, so this method parses twice per
            // call.
            if (extractOPs == null)
            {
                CLog.WriteLog(new System.Diagnostics.StackTrace(new System.Diagnostics.StackFrame(true)), String.Format("Class：{0} mothde：{1} Err： {2}", "ImportContextClass", "GetExtractOPsbyKey", "extractOPs is null"));
                return result;
            } 
            // TryGetValue sets result to null on a miss, so it is put back to "0". A key present
            // with a null value still returns null.
            if (!extractOPs.TryGetValue(key, out result))
            {
                result = "0";
            }
            return result;
        }
        /// <summary>
        /// Returns null both for a missing name and for a name stored with a null value, so callers
        /// cannot tell them apart here.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            if (this.propertyDic.ContainsKey(propertyName))
            {
                return this.propertyDic[propertyName];
            }
            return null;
        }
        public string[] GetSelectFolders()
        {
            return this.selectFolders;
        }
        public string[] GetFolders()
        {
            return this.folders;
        }

        public void SetAppName(string appName)
        {
            this.appName = appName;
        }
        public void SetClassID(uint classID)
        {
            this.classID = classID;
        }
        public void SetDocClassID(uint docClassID)
        {
            this.docClassID = docClassID;
        }
        public void SetFileNames(string[] fileNames)
        {
            // An empty or null current list is replaced by the argument as given, duplicates
            // included.
            if (this.filenames == null || this.filenames.Count() < 1)
            {
                this.filenames = fileNames;
                return;
            }
            if (fileNames != null)
            {
                // Otherwise names are appended in order, skipping exact, case-sensitive repeats.
                // For example, {a,b} merged with {b,c,B} gives {a,b,c,B}.
                List<string> filenameslist = this.filenames.ToList();
                foreach (string item in fileNames)
                {
                    if (!filenameslist.Contains(item))
                    {
                        filenameslist.Add(item);
                    }
                }
                this.filenames = filenameslist.ToArray();
                return;
            }
            // A null argument with a non-empty current list clears the list to null.
            this.filenames = null;
        }
        /// <param name="fileNames">删除的文件名</param>
        public void DeleteFileName(string[] fileNames)
        {
            // fileNames must be non-null whenever the current list has entries, since it is
            // enumerated directly. Names not present are ignored, and only the first copy of each
            // name is removed.
            if (this.filenames != null && this.filenames.Count() > 0)
            {
                List<string> filenameslist = this.filenames.ToList();
                foreach (string item in fileNames)
                {
                    if (filenameslist.Contains(item))
                    {
                        filenameslist.Remove(item);
                    }
                }
                this.filenames = filenameslist.ToArray();
            }
        }

        public void SetMethodName(string methodName)
        {
            this.methodName = methodName;
        }
        public void SetObjectID(int objectID)
        {
            this.objectID = objectID;
        }
        public void SetOptions(string[] options)
        {
            this.options = options;
        }
        public void SetDocTypeOptions(string[] doctypeoptions)
        {
            this.doctypeoptions = doctypeoptions;
        }
        public void SetCheckOptions(string[] checkoptions)
        {
            this.checkoptions = checkoptions;
        }
        public void SetProperty(string propertyName, object propertyValue)
        {
            // Inserts or overwrites, so a repeated name replaces the earlier value, and a null
            // name makes the dictionary throw.
            if (this.propertyDic.ContainsKey(propertyName))
            {
                this.propertyDic[propertyName] = propertyValue;
                return;
            }
            this.propertyDic.Add(propertyName, propertyValue);
        }
        public void SetSelectFolders(string[] _SelectFolders)
        {
            if (this.SelectFolders == null)
            {
                this.SelectFolders = null;
            }
            // Assigned directly, so null clears the selected folders, unlike the SelectFolders
            // setter.
            this.selectFolders = _SelectFolders;
        }
        public void SetFolders(string[] folders)
        {
            // A null argument clears the folder list.
            if (folders == null)
            {
                this.folders = null;
                return;
            }
            // Folders already held are discarded and the argument is stored with repeats removed,
            // so {x,x,y} becomes {x,y}. When none are held, the argument is stored as given,
            // repeats included.
            if (this.folders != null && this.folders.Count() > 0)
            {
                List<string> sFolders = this.folders.ToList();
                sFolders.Clear();
                foreach (string item in folders)
                {
                    if (!sFolders.Contains(item))
                    {
                        sFolders.Add(item);
                    }
                }
                this.folders = sFolders.ToArray();
                return;
            }
            this.folders = folders;
        }
        /// <summary>
        /// “链结”出引用文件的信息
        /// </summary>
        /// <param name="linkFileName">Key唯一</param>
        /// <param name="linkFileObjid">objid</param>
        /// <param name="linkObjClassid">classid</param>
        public void SetLinkFilesInfo(string linkFileName, int linkFileObjid, int linkObjClassid)
        {
            // Null or empty names are ignored. The key is the full name as given, matched
            // case-sensitively, and a repeat overwrites both IDs.
            if (string.IsNullOrEmpty(linkFileName))
            {
                return;
            }
            if (this.linkFilesInfo.ContainsKey(linkFileName))
            {
                this.linkFilesInfo[linkFileName] = new int[2] { linkFileObjid, linkObjClassid };
                return;
            }
            this.linkFilesInfo.Add(linkFileName, new int[2] { linkFileObjid, linkObjClassid });
        }
        /// <summary>
        /// 获取同名文件的Objid
        /// </summary>
        /// <param name="linkFileName"></param>
        public int GetLinkSameNameFileObjId(string linkFileName)
        {
            string linkFilename = System.IO.Path.GetFileName(linkFileName);
            foreach (var item in this.linkFilesInfo)
            {
                // The key's file name must equal the given one, ignoring case, and the first hit in
                // dictionary order wins. For example, "a.prt" does not match "C:\x\ba.prt". It
                // returns -1 when nothing matches.
                if (string.Equals(System.IO.Path.GetFileName(item.Key), linkFilename, StringComparison.OrdinalIgnoreCase))
                {
                    return item.Value[0];
                }
            }
            return -1;
        }
        /// <summary>
        /// 获取同名文件的Classid
        /// </summary>
        /// <param name="linkFileName"></param>
        /// <returns></returns>
        public int GetLinkSameNameFileClassId(string linkFileName)
        {
            // Matches the same way as GetLinkSameNameFileObjId but returns the class ID at index
            // 1.
            string linkFilename = System.IO.Path.GetFileName(linkFileName);
            foreach (var item in this.linkFilesInfo)
            {
                if (string.Equals(System.IO.Path.GetFileName(item.Key), linkFilename, StringComparison.OrdinalIgnoreCase))
                {
                    return item.Value[1];
                }
            }
            return -1;
        }

        public int GetLinkFileObjId(string linkFileName)
        {
            // Needs the exact key used in SetLinkFilesInfo, case included. A result of -1 means
            // not found, so a stored ID of -1 looks the same.
            if (this.linkFilesInfo.ContainsKey(linkFileName))
            {
                return this.linkFilesInfo[linkFileName][0];
            }
            return -1;
        }
        public int GetLinkFileClassId(string linkFileName)
        {
            if (this.linkFilesInfo.ContainsKey(linkFileName))
            {
                return this.linkFilesInfo[linkFileName][1];
            }
            return -1;
        }
        /// <summary>
        /// 设置装配整体CAXObjs
        /// </summary>
        /// <param name="caxObjs"></param>
        public void SetCaxObjs(object[] caxObjs)
        {
            // The array is kept by reference, not copied.
            this.caxobjs = caxObjs ;
        }
        /// <summary>
        /// 获取装配的CAXObjs集合
        /// </summary>
        /// <returns></returns>
        public object[] GetCaxObjs()
        {
            return this.caxobjs;
        }

        public void SetIfOnlyStructFile(bool ifonlystructfile)
        {
            this.ifonlystructfile = ifonlystructfile;
        }
        public bool GetIfOnlyStructFile()
        {
            return this.ifonlystructfile;
        }


        public void SetAppFileType(string appFileType)
        {
            _appFileType = appFileType;
        }
        public string GetAppFileType()
        {
            return _appFileType;
        }

        public void SetCheckinInformation(string information)
        {
            _checkinInformation = information;
        }
        public string GetCheckinInformation()
        {
            return this._checkinInformation;
        }
        public void SetIfFileFilter(bool ifFileFilter)
        {
            _ifFileFilter = ifFileFilter;
        }
        public bool GetIfFileFilter()
        {
            return _ifFileFilter;
        }

        /// <summary>
        /// A public field that stays zero until GetRefreshkey is called with true.
        /// </summary>
        public long _Refreshkey = 0;
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <param name="IsNewkey">ture标识生成新的数据</param>
        /// <returns></returns>
        public long GetRefreshkey(bool IsNewkey)
        {
            if (IsNewkey)
            {
                // DateTime.Now.Ticks counts 100-nanosecond intervals of local time since the start
                // of year 1.
                _Refreshkey = DateTime.Now.Ticks;
            }
            // With false, the last key is returned unchanged, or 0 if none was made.
            return _Refreshkey;
        }
        
        /// <summary>
        /// Created on first use by HaveParameter, SetParameter or GetParameter, so it is null only
        /// before any of them runs.
        /// </summary>
        Dictionary<string, object> ParamList = null;

        public bool HaveParameter(string name)
        {
            if (ParamList == null)
            {
                ParamList = new Dictionary<string, object>();
            }
            return ParamList.ContainsKey(name);
        }
        public void SetParameter(string name, object value)
        {
            if (ParamList == null)
            {
                ParamList = new Dictionary<string, object>();
            }
            // A repeated name overwrites the earlier value.
            if (ParamList.ContainsKey(name))
            {
                ParamList[name] = value;
                return;
            }
            ParamList.Add(name, value);
        }
        public object GetParameter(string name)
        {
            if (ParamList == null)
            {
                ParamList = new Dictionary<string, object>();
            }
            if (ParamList.ContainsKey(name))
            {
                return ParamList[name];
            }
            // Returns null for an unknown name as well as for a stored null.
            return null;
        }

        object m_Entities = null;
        /// <summary>
        /// 获取装配整体下的实体
        /// </summary>
        /// <returns></returns>
        public object GetEntities()
        {
            // Entities and links are opaque objects, stored and returned as given.
            return m_Entities;
        }
        /// <summary>
        /// 设置装配下的实体
        /// </summary>
        /// <param name="Value"></param>
        public void SetEntities(object Value)
        {
            m_Entities = Value;
        }
        object m_links = null;
        public object GetLinks()
        {
            return m_links;
        }
        public void SetLinks(object Value)
        {
            m_links = Value;
        }
    }
}
