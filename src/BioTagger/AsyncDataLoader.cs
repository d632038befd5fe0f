/*
 * Base for the per-sensor loaders. It takes a batch of database rows and a time range, builds a
 * time-sorted sample list on a thread-pool thread, and answers point and range lookups from that
 * list for drawing. AsyncRead(rows, begin, end) records the request and queues ReadData, which
 * calls the subclass CreateDataList with dataList locked and then fires DelegateAsyncLoaded and
 * DelegateAllLoaded. A request that arrives while a load is running sets a cancel flag and retries
 * after short sleeps; the finishing worker then loads the latest stored range. Subclasses supply
 * CreateDataList and usually Draw.
 */
using BioTagger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Data.SQLite;
using System.Data;
using System.Drawing;

namespace BioTagger
{
    /// <summary>
    /// センサーデータ表示情報保持用
    /// 別スレッドで、指定したセンサのデータを取得し、一時保持する
    /// 
    /// </summary>
    public abstract class AsyncDataLoader
    {
        /// <summary>
        /// The load callbacks are invoked from the thread-pool worker in ReadData, not from the
        /// thread that called AsyncRead.
        /// </summary>
        public delegate void delegateAsyncLoaded(AsyncDataLoader asyncDataLoader, DateTime begin, DateTime end, int dataCount);
        public delegate void delegateAllLoaded(AsyncDataLoader asyncDataLoader, DateTime begin, DateTime end);
        /// <summary>
        /// Raised synchronously by the DrawOption setter, with the new value.
        /// </summary>
        public delegate void delegateChangeDrawOption(AsyncDataLoader asyncDataLoader, String option);

        public delegateAsyncLoaded DelegateAsyncLoaded;
        public delegateAllLoaded DelegateAllLoaded;

        public delegateChangeDrawOption DelegateChangeDrawOption;

        #region properties ==============

        /// <summary>
        /// device type
        /// </summary>
        public DeviceConfig.DeviceType DeviceType { get; internal set; }

        /// <summary>
        /// センサタイプ
        /// </summary>
        public String Type { get; internal set; }

        /// <summary>
        /// Logger Id
        /// </summary>
        public Int32 LoggerId { get; internal set; }

        /// <summary>
        /// Animal Tag
        /// </summary>
        public String AnimalTag { get; internal set; }

        /// <summary>
        /// Logger Tag
        /// </summary>
        public String LoggerTag { get; internal set; }

        /// <summary>
        /// センサへの人間がみて分かるようにするための名前
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// センサグラフの表示オプションの配列
        /// </summary>
        public String[] DrawOptions { get; internal set; }

        /// <summary>
        /// センサグラフの表示オプション
        /// </summary>
        public String DrawOption
        {
            get { return mDrawOption; }
            set
            {
                // The value is stored before listeners are told, so a handler that reads
                // DrawOption sees the new value. The notification fires even when the value is
                // unchanged.
                mDrawOption = value;

                /// オプションが変更されたので通知する
                if (DelegateChangeDrawOption != null)
                {
                    DelegateChangeDrawOption.Invoke(this, value);
                }
            }
        }


        /// <summary>
        /// センサグラフの表示有無
        /// </summary>
        public Boolean Visible { get; set; }

        /// <summary>
        /// AnimalTagの重複登録を許可するかのフラグ
        /// </summary>
        public Boolean DuplicateAnimalTags { get; internal set; }

        public String AccType { get; set; }
        public Int32 AccMeanWindowSize { get; set; }
        #endregion ==============

        /// <summary>
        /// GetData(DateTime) needs this list sorted by time. Every read and rebuild in this class
        /// locks on it.
        /// </summary>
        protected readonly List<DeviceData> dataList = new List<DeviceData>();
        /// <summary>
        /// Rows handed in by the last AsyncRead call; CreateDataList converts them into samples.
        /// </summary>
        protected DataRow[] mDataTable;

        /// <summary>
        /// Range of the current request. GetData uses it for its first index guess and to recognise
        /// a whole-range request.
        /// </summary>
        protected DateTime mQueryBegin;
        protected DateTime mQueryEnd;

        protected DateTime dataBegin;
        protected DateTime dataEnd;

        private DateTime mListBegin = DateTime.MinValue;
        private DateTime mListEnd = DateTime.MaxValue;
        private String mDrawOption = String.Empty;

        /// <summary>
        /// mLock marks a load in progress, and mCancelled tells that load a newer request has
        /// arrived. mWaitCounter counts the retries of one request.
        /// </summary>
        private Boolean mLock;
        private Boolean mCancelled;
        private Boolean mFinished;
        private Int32 mWaitCounter;

        /// <summary>
        /// Name is the bare type when the animal tag is empty. Otherwise it is "type.animal",
        /// followed by the logger tag in parentheses when duplicate animal tags are allowed, for
        /// example "ACC.A1    (L3)". animalTag must not be null, because Equals is called on it.
        /// </summary>
        public AsyncDataLoader(DeviceConfig.DeviceType deviceType, String type, String animalTag, Int32 loggerId, String loggerTag, Int32 step, String[] drawOptions, Boolean duplicateAnimalTags)
        {
            DeviceType = deviceType;
            Type = type;
            LoggerId = loggerId;
            AnimalTag = animalTag;
            LoggerTag = loggerTag;
            DrawOptions = drawOptions;
            // This goes through the setter, but no change handler can be attached yet, so nothing
            // is notified.
            DrawOption = String.Empty;
            DuplicateAnimalTags = duplicateAnimalTags;

            if (DuplicateAnimalTags)
            {
                Name = AnimalTag.Equals("") ? Type : String.Format("{0}.{1}    ({2})", Type, AnimalTag, LoggerTag);
            }
            else
            {
                Name = AnimalTag.Equals("") ? Type : String.Format("{0}.{1}", Type, AnimalTag);
            }
        }

        /// <summary>
        /// The shorter constructors fill in a step of 60, no draw options and no duplicate tags
        /// wherever those are not given.
        /// </summary>
        public AsyncDataLoader(DeviceConfig.DeviceType deviceType, String type, String animalTag, Int32 loggerId, String loggerTag, Int32 step) : this(deviceType, type, animalTag, loggerId, loggerTag, step, null, false) { }

        public AsyncDataLoader(DeviceConfig.DeviceType deviceType, String type, String animalTag, Int32 loggerId, String loggerTag) : this(deviceType, type, animalTag, loggerId, loggerTag, 60, null, false) { }

        public AsyncDataLoader(DeviceConfig.DeviceType deviceType, String type, String animalTag, Int32 loggerId, String loggerTag, Boolean duplicateAnimalTags) : this(deviceType, type, animalTag, loggerId, loggerTag, 60, null, duplicateAnimalTags) { }

        public AsyncDataLoader(DeviceConfig.DeviceType deviceType, String type, String animalTag, Int32 loggerId, String loggerTag, String[] drawOptions) : this(deviceType, type, animalTag, loggerId, loggerTag, 60, drawOptions, false) { }

        public AsyncDataLoader(DeviceConfig.DeviceType deviceType, String type, String animalTag, Int32 loggerId, String loggerTag, String[] drawOptions, Boolean duplicateAnimalTags) : this(deviceType, type, animalTag, loggerId, loggerTag, 60, drawOptions, duplicateAnimalTags) { }

        /// <summary>
        /// センサデータをGraphics構造体にビットマップ描画する
        /// </summary>
        public virtual void Draw(Bitmap bitmap, DateTime begin, DateTime end) { }

        #region public method

        /// <summary>
        /// waitCounter counts retries of this request; outside callers normally leave it at 1.
        /// </summary>
        public void AsyncRead(DataRow[] dt, DateTime begin, DateTime end, Int32 waitCounter = 1)
        {
            mDataTable = dt;
            mQueryBegin = begin;
            mQueryEnd = end;
            mWaitCounter = waitCounter;
            dataBegin = begin;
            dataEnd = begin;

            AsyncRead();
        }

        /// <summary>
        /// 呼び出すと、データを取得するようスレッド処理を開始する。
        /// 
        /// すでに分析中の場合は、数回リトライを試みる。
        /// データの整形が終了した段階で、DelegateAsyncLoadedを呼び出し、外部にリストの行数を通知する。
        /// </summary>
        public void AsyncRead()
        {
            // Nothing loads while the graph is hidden or before any rows have been supplied. A
            // request skipped here is not queued for later.
            if (this.Visible == false || this.mDataTable == null || mQueryBegin == null || mQueryEnd == null) return;

            if (this.mLock == false)
            {
                // The flags are reset before the worker is queued, so a cancel left over from an
                // earlier load cannot stop this one.
                this.mLock = true;
                this.mCancelled = false;
                this.mFinished = false;

                mListBegin = mQueryBegin;
                mListEnd = mQueryEnd;

                /// 新規範囲にて読込処理を行う。
                ThreadPool.QueueUserWorkItem(ReadData, new Object[0]);
            }
            else
            {
                // Marks the running load as superseded: ReadData then skips its callbacks and,
                // once finished, calls AsyncRead again with the newest stored range. The retry
                // re-enters through the four-argument overload while the counter is below 10, so
                // from 1 there are nine retries of 5 ms each, and the calling thread is blocked
                // for up to about 45 ms.
                this.mCancelled = true;
                /// 他の処理が終了するまで待つ
                if (this.mWaitCounter < 10)
                {
                    Thread.Sleep(5);
                    this.AsyncRead(this.mDataTable, this.mQueryBegin, this.mQueryEnd, mWaitCounter + 1);
                }
            }
        }

        /// <summary>
        /// 登録済みのデータ一覧から指定した時刻のデータと、要求が来た時刻に最も近いセンサデータを返す
        /// 
        /// まずは無駄なループ回数を省くために、データが見つかる可能性のあるインデックスを算出して、
        /// 見つからなければ上下して検索する。
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DeviceData GetData(DateTime dt)
        {
            // The list is locked while it is read, so a worker rebuilding it waits until the
            // lookup ends.
            lock (this.dataList)
            {
                if (this.dataList.Count == 0)
                {
                    return null;
                }

                // Times before the first sample or after the last clamp to that end sample.
                if (dt <= this.dataList[0].dt)
                {
                    return this.dataList[0];
                }

                if (dt >= this.dataList[this.dataList.Count - 1].dt)
                {
                    return this.dataList[this.dataList.Count - 1];
                }

                // This needs dataList sorted by time. The list can hold samples outside the
                // query range (read back before it, or from a range not yet rebuilt), and a
                // zero-length range gives no estimate, so the first guess is kept between 1 and
                // Count - 2 for the walk below to compare both neighbours; the walk never
                // reaches the ends.
                Int32 idx = Math.Max(1, Math.Min(this.dataList.Count - 2, (Int32)((this.dataList.Count * (dt - this.mQueryBegin).TotalMilliseconds) / ((mQueryEnd - this.mQueryBegin).TotalMilliseconds))));
                // Example: for 100 samples over a 10 s query range, a dt 2.5 s after begin gives a
                // first guess of 25. Each pass either finds dt between idx-1 and idx+1 or moves
                // one place toward it.
                while (0 < idx && idx < (this.dataList.Count - 1))
                {
                    if (dt == this.dataList[idx].dt)
                    {
                        return this.dataList[idx];
                    }
                    else if (dt >= this.dataList[idx - 1].dt && dt <= this.dataList[idx + 1].dt)
                    {
                        // On a tie in distance the neighbour is returned rather than idx: the
                        // earlier neighbour in this branch, the later one in the else branch.
                        if (dt < this.dataList[idx].dt)
                        {
                            if (Math.Abs((dt - this.dataList[idx].dt).TotalMilliseconds) < Math.Abs((dt - this.dataList[idx - 1].dt).TotalMilliseconds))
                            {
                                return this.dataList[idx];
                            }
                            else
                            {
                                return this.dataList[idx - 1];
                            }
                        }
                        else
                        {
                            if (Math.Abs((dt - this.dataList[idx].dt).TotalMilliseconds) < Math.Abs((dt - this.dataList[idx + 1].dt).TotalMilliseconds))
                            {
                                return this.dataList[idx];
                            }
                            else
                            {
                                return this.dataList[idx + 1];
                            }
                        }
                    }
                    else if (dt < this.dataList[idx - 1].dt)
                    {
                        --idx;
                    }
                    else
                    {
                        ++idx;
                    }
                }

                return this.dataList[idx];
            }
        }

        /// <summary>
        /// 登録済みのデータをリストで返す
        /// </summary>
        /// <returns></returns>
        public DeviceData[] GetData(DateTime begin, DateTime end)
        {
            // The list is locked while it is read, so the worker cannot rebuild it meanwhile.
            lock (this.dataList)
            {
                // A request for exactly the loaded range returns a copy of the whole list without
                // filtering. Any other range is filtered inclusively, so samples at begin and at
                // end are both kept.
                if (begin == this.mQueryBegin && end == this.mQueryEnd)
                {
                    return this.dataList.ToArray();
                }
                else
                {
                    List<DeviceData> list = new List<DeviceData>();
                    foreach (var item in this.dataList)
                    {
                        if (item.dt >= begin && item.dt <= end)
                        {
                            list.Add(item);
                        }
                    }
                    return list.ToArray();
                }
            }
        }
        #endregion

        #region worker thread

        /// <summary>
        /// DBからデータを取得して、表示に構成
        /// </summary>
        /// <param name="state"></param>
        private void ReadData(Object state)
        {
            // If a load was cancelled before the worker ran, the rebuild is skipped and the
            // previous list stays.
            if (!this.mCancelled)
            {
                lock (this.dataList)
                {
                    // CreateDataList runs under the same lock as both GetData overloads, so
                    // readers see either the old list or the rebuilt one, never a partial one.
                    this.CreateDataList();
                }
            }
            // The count callback is skipped when the list is empty; the all-loaded callback below
            // fires even then.
            if (!this.mCancelled && this.DelegateAsyncLoaded != null && this.dataList.Count > 0)
            {
                this.DelegateAsyncLoaded(this, mQueryBegin, mQueryEnd, this.dataList.Count);
            }
            if (!this.mCancelled && this.DelegateAllLoaded != null)
            {
                this.DelegateAllLoaded(this, mQueryBegin, mQueryEnd);
            }
            // The lock is freed last, after the callbacks have returned. A range asked for while
            // this load ran cancelled it, so that range is loaded now.
            this.mFinished = true;
            this.mLock = false;
            if (this.mCancelled)
            {
                this.AsyncRead();
            }
        }

        /// <summary>
        /// Subclasses rebuild dataList from mDataTable here. It runs on the worker thread with
        /// dataList already locked.
        /// </summary>
        protected abstract void CreateDataList();

        #endregion
    }
}
