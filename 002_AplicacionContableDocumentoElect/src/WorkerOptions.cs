/*
 * Holds the worker's run settings and builds them from command-line arguments. Parse starts from
 * defaults: a 20-minute poll, no delay, zero lookback and a 60-minute update interval. It walks
 * the arguments once, matching flags case-insensitively after trimming, and each flag that takes a
 * value consumes the following argument. Unknown arguments are ignored, and a missing or invalid
 * value keeps the default instead of failing.
 */
using System;
using System.Globalization;

namespace AplicacionContable.DocumentoElectronicoWorker
{
    internal sealed class WorkerOptions
    {
        public WorkerOptions()
        {
            PollInterval = TimeSpan.FromMinutes(20);
            DelayBeforeProcessing = TimeSpan.FromSeconds(0);
            LookbackDays = 0;
        }

        public TimeSpan PollInterval { get; set; }
        public TimeSpan DelayBeforeProcessing { get; set; }
        public TimeSpan UpdateCheckInterval { get; set; }
        public int LookbackDays { get; set; }
        public int? CompanyId { get; set; }
        public int? MainProcessId { get; set; }
        public bool RunOnce { get; set; }
        public string CurrentUser { get; set; }
        public bool StartedByMainApp { get; set; }

        public static WorkerOptions Parse(string[] args)
        {
            WorkerOptions options = new WorkerOptions();
            // UpdateCheckInterval is set only here, so an instance built with the constructor
            // alone has a zero interval.
            options.UpdateCheckInterval = TimeSpan.FromMinutes(60);
            for (int i = 0; i < args.Length; i++)
            {
                // Null or blank entries are skipped before matching.
                string arg = (args[i] ?? string.Empty).Trim();
                if (arg.Length == 0)
                {
                    continue;
                }

                switch (arg.ToLowerInvariant())
                {
                    case "--once":
                        options.RunOnce = true;
                        break;
                    case "--started-by=main-app":
                        options.StartedByMainApp = true;
                        break;
                    case "--user":
                        // A value flag in last position is ignored. Otherwise ++i consumes the
                        // next argument even when it fails to parse, so "--company abc --once"
                        // still sets RunOnce but leaves CompanyId null.
                        if (i + 1 < args.Length)
                        {
                            // The value is taken as given, so "--user --once" sets the user to
                            // "--once" and does not enable run-once mode.
                            options.CurrentUser = (args[++i] ?? string.Empty).Trim();
                        }
                        break;
                    case "--company":
                        if (i + 1 < args.Length)
                        {
                            int companyId;
                            if (int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out companyId))
                            {
                                options.CompanyId = companyId;
                            }
                        }
                        break;
                    case "--main-process-id":
                        if (i + 1 < args.Length)
                        {
                            int mainProcessId;
                            // Zero and negative ids are rejected, which leaves MainProcessId null
                            // and makes the update monitor treat the main app as closed.
                            if (int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out mainProcessId) && mainProcessId > 0)
                            {
                                options.MainProcessId = mainProcessId;
                            }
                        }
                        break;
                    case "--poll-seconds":
                        if (i + 1 < args.Length)
                        {
                            int seconds;
                            // The poll interval must be positive: "--poll-seconds 0" keeps 20
                            // minutes, while "--poll-seconds 90" gives 1.5 minutes.
                            if (int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds) && seconds > 0)
                            {
                                options.PollInterval = TimeSpan.FromSeconds(seconds);
                            }
                        }
                        break;
                    case "--delay-minutes":
                        if (i + 1 < args.Length)
                        {
                            int minutes;
                            // Zero is accepted here and for lookback days, unlike the poll and
                            // update intervals, which need at least 1.
                            if (int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes) && minutes >= 0)
                            {
                                options.DelayBeforeProcessing = TimeSpan.FromMinutes(minutes);
                            }
                        }
                        break;
                    case "--lookback-days":
                        if (i + 1 < args.Length)
                        {
                            int days;
                            if (int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out days) && days >= 0)
                            {
                                options.LookbackDays = days;
                            }
                        }
                        break;
                    case "--update-minutes":
                        if (i + 1 < args.Length)
                        {
                            int minutes;
                            // For example, "--update-minutes 15" checks every 15 minutes, while 0
                            // or a negative value keeps 60.
                            if (int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes) && minutes > 0)
                            {
                                options.UpdateCheckInterval = TimeSpan.FromMinutes(minutes);
                            }
                        }
                        break;
                }
            }

            return options;
        }
    }
}
