/*
 * Configuration and logging glue for the dotless LESS compiler. CompilerConfiguration starts from
 * an existing DotlessConfiguration and turns off caching, web mode and watching. TalleZo
 * implements the dotless ILogger by passing each call on to one shared Log named dotlessCompiler.
 */
using dotless.Core.configuration;
using dotless.Core.Loggers;
using System;

namespace TorveNor.Utilities.Less
{
    class CompilerConfiguration : DotlessConfiguration
    {
        public CompilerConfiguration(DotlessConfiguration config) : base(config)
        {
            // These run after the base constructor, so they override whatever it set from config.
            this.CacheEnabled = false;
            this.Web = false;
            this.Watch = false;
        }

        /// <summary>
        /// Watch and Help belong to this subclass only, and both stay false unless set afterwards.
        /// </summary>
        public bool Watch { get; set; }
        public bool Help { get; set; }
    }

    class TalleZo : ILogger
    {
        /// <summary>
        /// Static, so every TalleZo instance writes to the same log.
        /// </summary>
        private static Log log = new Log("dotlessCompiler");

        public void Exception(Exception ex)
        {
            log.Exception(ex);
        }

        public void Debug(string message)
        {
            log.Debug(message);
        }

        public void Debug(string message, params object[] args)
        {
            log.Debug(message, args);
        }

        public void Error(string message)
        {
            log.Error(message);
        }

        public void Error(string message, params object[] args)
        {
            log.Error(message);
        }

        public void Info(string message)
        {
            log.Info(message);
        }

        public void Info(string message, params object[] args)
        {
            log.Info(message, args);
        }

        /// <summary>
        /// Maps each dotless level to the matching Log method. A level outside these four cases
        /// writes nothing.
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            switch (level)
            {
                case LogLevel.Debug:
                    log.Debug(message);
                    break;

                case LogLevel.Error:
                    log.Error(message);
                    break;

                case LogLevel.Info:
                    log.Info(message);
                    break;

                case LogLevel.Warn:
                    log.Warn(message);
                    break;
            }

        }

        public void Warn(string message)
        {
            log.Warn(message);
        }

        public void Warn(string message, params object[] args)
        {
            log.Warn(message, args);
        }
    }
}
