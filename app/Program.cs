/*
 * Runs the print front end: a WPF Application set to OnExplicitShutdown stays alive however many
 * windows close, while one shared JobProcessor raises read, start, progress and completion events.
 * The handlers log each event to the console and copy its figures into CurJob. A job comes either
 * from the file named by the first argument or from the network event, and both reach the
 * processor through Start. Start calls JobProcessor.WaittingForStopJob before replacing CurJob,
 * and the completion handler calls StartJobEventSet. The monitor on port 9100 is started after any
 * local job, then app.Run blocks.
 */
using System;
using System.Windows;
using AGCT.PS;
using JobParser;

namespace JobParserApp
{
    //程序入口: 启动网络监听, 打印命令行给出的作业文件;
    public class Program
    {
        /// <summary>
        /// The handlers read CurJob only when they fire, so they act on whichever job Start set
        /// last.
        /// </summary>
        static JobProcessor s_processor;

        [STAThread]
        public static void Main(string[] args)
        {
            //the only windows are the finish messages of JobProcessor
            Application app = new Application() { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            s_processor = new JobProcessor();
            s_processor.ReadFileNotifyProgress += (sender, progress, layer) =>
            {
                // P1 prints a percentage with one decimal, e.g. 0.4567 shows as 45.7%.
                Console.WriteLine("Read {0:P1}", progress);
                s_processor.CurJob.ReadProgress = progress;
            };
            s_processor.NotifyStartPrint += (sender, total_passes, layers, passes_in_layer) =>
            {
                Console.WriteLine("Start printing: {0} passes, {1} layers, {2} passes a layer", total_passes, layers, passes_in_layer);
                s_processor.CurJob.TotalPasses = total_passes;
                s_processor.CurJob.TotalLayers = (int)layers;
                s_processor.CurJob.LayerPasses = (int)passes_in_layer;
                s_processor.CurJob.StartTimer();
            };
            s_processor.PrintingNotifyProgress += (sender, progress, layer) =>
            {
                Console.WriteLine("Printed layer {0}: {1:P1}", layer, progress);
                s_processor.CurJob.PrintingProgress = progress;
                s_processor.CurJob.CurrentLayer = layer;
            };
            s_processor.NotifyCompleted += (sender, error) =>
            {
                Console.WriteLine("Job {0} {1}", s_processor.CurJob.JobShortName, (bool)error ? "failed" : "ended");
                // A failed job keeps its status, and so does a job that is no longer in Printing.
                if (!(bool)error && s_processor.CurJob.Status == JobStatus.Printing)
                {
                    s_processor.CurJob.Status = JobStatus.Printed;
                }
                // Called after success and after failure alike.
                JobProcessor.StartJobEventSet();
            };
            s_processor.NotifyGetDocParamFromNetworkJob += (sender, docParam, start_layer, down_layers, layer_thickness) =>
            {
                JobItem job = new JobItem((BppStartDocumentParam3D)docParam) { ZDownLayers = down_layers, LayerThickness = layer_thickness };
                Console.WriteLine("Network job {0}", job.JobShortName);
                // The network start layer becomes the z start; a local file always starts at layer
                // 0.
                Start(job, JobSourceType.JID_Network, start_layer);
            };

            if (args.Length > 0)
            {
                try
                {
                    JobItem job = new JobItem(args[0]);
                    Console.WriteLine("{0}: resolution {1}, {2} pixels, {3}", job.JobShortName, job.Resolution, job.SizePixel, job.GetJobSize(EUNIT.MM));
                    Start(job, JobSourceType.JID_Local, 0);
                }
                catch (Exception e)
                {
                    //the monitor still takes the jobs from the RIP
                    Console.WriteLine("{0} could not be used: {1}", args[0], e.Message);
                }
            }
            s_processor.StartMonitor(9100u, true);
            app.Run();
        }

        /// <summary>
        /// Each call builds a fresh PrintModel in which only the job type and the z start are set.
        /// </summary>
        static void Start(JobItem job, JobSourceType type, uint start_layer)
        {
            PrintModel config = new PrintModel();
            config._workingOption._cur_job_type = type;
            config._workingOption._cur_Quality._print_origin._z_start = start_layer;
            //the job before must have ended
            JobProcessor.WaittingForStopJob();
            // CurJob changes only after the wait returns.
            s_processor.CurJob = job;
            s_processor.OnStartJobProcess(config);
        }
    }
}
