/*
 * Shows two live graphs of data that the edge service pushes into two queues, and gives the user
 * start and pause buttons for that service. The constructor creates the service object, registers
 * Stop as its close callback and starts it. A 100 ms timer then drains both queues on the UI
 * thread, keeps the newest 200 records per graph and redraws three polylines per canvas. Closing
 * the window stops the timer before the service is shut down and released.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using DispSmplCommon;
using EdgeCode;

namespace DispSmpl
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        //グラフ1本の表示点数
        private const int GRAPH_POINTS = 200;

        /// <summary>
        /// Shared with the service's threads through its two queues and its close callback. Each
        /// points list persists between ticks as the rolling window for one graph.
        /// </summary>
        private edgeCode EgProc;
        private DispatcherTimer GraphTimer;
        private List<GraphData> EgClctPoints = new List<GraphData>();
        private List<GraphData> MyClctPoints = new List<GraphData>();

        public MainWindow()
        {
            InitializeComponent();

            // The close callback is attached before InitService, so a stop message that arrives
            // once the service is running already reaches Stop.
            EgProc = new edgeCode();
            //メイン終了関数の登録
            EgProc.mInstMainClose += new edgeCode.CallbackMainClose(Stop);
            EgProc.InitService();

            //グラフ更新タイマー
            GraphTimer = new DispatcherTimer();
            GraphTimer.Interval = TimeSpan.FromMilliseconds(100);
            GraphTimer.Tick += GraphTimer_Tick;
            GraphTimer.Start();
        }

        /// <summary>
        /// メッセージ101: ウィンドウを閉じる
        /// </summary>
        public void Stop()
        {
            try
            {
                // Invoke runs Close on the window's thread, whatever thread Stop is called from.
                this.Dispatcher.Invoke(() =>
                {
                    this.Close();
                });
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        private void GraphTimer_Tick(object sender, EventArgs e)
        {
            DrawGraph(EgProc.EgClctCollection, EgClctPoints, cvsEgClct, plEgClct1, plEgClct2, plEgClct3);
            DrawGraph(EgProc.MyClctCollection, MyClctPoints, cvsMyClct, plMyClct1, plMyClct2, plMyClct3);
        }

        /// <summary>
        /// queueのGraphDataを取り出し、最新GRAPH_POINTS点のdata1～data3を線で描く
        /// </summary>
        private void DrawGraph(BlockingCollection<GraphData> queue, List<GraphData> points, Canvas canvas, Polyline line1, Polyline line2, Polyline line3)
        {
            GraphData data;
            // TryTake never blocks. It returns false once the queue is empty, so each tick takes
            // only what has arrived since the last tick.
            while (queue.TryTake(out data))
            {
                points.Add(data);
            }
            if (points.Count > GRAPH_POINTS)
            {
                // With 230 points this removes the oldest 30 and keeps the newest 200.
                points.RemoveRange(0, points.Count - GRAPH_POINTS);
            }

            //縦軸は表示点の最小～最大
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (GraphData one in points)
            {
                min = Math.Min(min, Math.Min(one.data1, Math.Min(one.data2, one.data3)));
                max = Math.Max(max, Math.Max(one.data1, Math.Max(one.data2, one.data3)));
            }
            // If all values are equal, scale is 0 and every line lies along the bottom edge. With
            // no points the loops do nothing.
            double scale = (max > min) ? canvas.ActualHeight / (max - min) : 0;

            PointCollection p1 = new PointCollection();
            PointCollection p2 = new PointCollection();
            PointCollection p3 = new PointCollection();
            for (int i = 0; i < points.Count; i++)
            {
                // Spacing divides by GRAPH_POINTS, not Count. On a 400-wide canvas each step is 2
                // px, so 50 points span only x = 0 to 98.
                double x = i * canvas.ActualWidth / GRAPH_POINTS;
                // The y axis is flipped: min maps to the bottom (ActualHeight) and max maps to the
                // top (0).
                p1.Add(new Point(x, canvas.ActualHeight - (points[i].data1 - min) * scale));
                p2.Add(new Point(x, canvas.ActualHeight - (points[i].data2 - min) * scale));
                p3.Add(new Point(x, canvas.ActualHeight - (points[i].data3 - min) * scale));
            }
            line1.Points = p1;
            line2.Points = p2;
            line3.Points = p3;
        }

        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EgProc.StartService();
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EgProc.PauseService();
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // The timer stops first, so no redraw runs while the service is torn down.
                GraphTimer.Stop();
                EgProc.KillService();
                EgProc.EGAPI.EgFinalize();
                EgProc.Release();
            }
            catch (Exception ex)
            {
                EgProc.LOG(MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
    }
}
