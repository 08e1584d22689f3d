using System;
using System.Threading;

namespace Puzzle.Helpers
{
    /// <summary>
    /// C#の並列処理（見た目ややこいけど）
    /// 
    /// C#の、いわゆるThreadで動かしているコード。
    /// 
    /// </summary>
    public class ThreadAsyncProcess : IAsyncProcess
    {
        /// <summary>
        /// Cleared by Stop, so Abort only marks Ending when the thread reference is still held;
        /// after Stop, Abort does nothing.
        /// </summary>
        private Thread m_calcThread = null;
        /// <summary>
        /// The most recently started worker, kept after Stop so Run can wait for it to finish.
        /// </summary>
        private Thread m_lastThread = null;
        private AsyncState m_asyncState = AsyncState.Off;
        /// <summary>
        /// Read and written from both the caller and the worker thread with no lock or volatile, so
        /// a change may be seen late by the loop.
        /// </summary>
        public AsyncState AsyncState
        {
            get { return m_asyncState; }
            set { m_asyncState = value; }
        }

        private Action m_startFrame = null;
        private Action m_updateFrame = null;
        private Action m_endFrame = null;

        public void Run(System.Action startFrame, System.Action updateFrame, System.Action endFrame)
        {
            // Wait for a stopping worker to finish its end step before starting a new one
            Thread previous = m_lastThread;
            if (previous != null && previous != Thread.CurrentThread && this.AsyncState == AsyncState.Ending)
            {
                previous.Join();
            }

            // 開始時の設定
            m_startFrame = startFrame;
            m_updateFrame = updateFrame;
            m_endFrame = endFrame;

            // ステートの初期化

            this.AsyncState = AsyncState.Run;
            m_calcThread = new Thread(new ThreadStart(Process));
            m_lastThread = m_calcThread;

            // 走り始める
            m_calcThread.Start();
        }

        public void Stop()
        {
            // The loop exits only at its next state check, so one more update and the end step
            // still run after Stop returns.
            this.AsyncState = AsyncState.Ending;
            m_calcThread = null;
        }

        public void Abort()
        {
            if (m_calcThread != null)
            {
                this.AsyncState = AsyncState.Ending;
            }
        }

        private void Process()
        {
            // スレッド起動時の初期化
            m_startFrame();

            // これもスレッドの基本テクニック。
            // while 構文の中に、重い処理を持っていき
            // そのライフルールにそって状態をつくる
            while (this.AsyncState == AsyncState.Run)
            {
                // Errors from the update step are swallowed and the loop keeps going; a throwing
                // update repeats every 5 ms.
                try
                {
                    m_updateFrame(); // 重い処理じゃよ
                }
                catch(System.Threading.ThreadAbortException)
                {
                    // AbortされちゃったExceptionだよ。
                    // ThreadAsyncProcess独自の停止じゃなくて、直接Abortされたときだよ
                }
                catch(Exception)
                {
                    // いやーん　なんかエラーきたーーー
                }

                // 適当に5msスリープしとく。
                // ここのスリープ時間はモードによって変更してもいいかも。
                Thread.Sleep(5);
            }
            // 終了時の終処理
            m_endFrame();

            // Set last, after the end step, so Off means the end step has finished.
            this.AsyncState = AsyncState.Off;
        }
    }
}
