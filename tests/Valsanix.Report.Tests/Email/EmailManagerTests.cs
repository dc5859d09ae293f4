/*
 * Tests the host checker and the sender that EmailManagerIocModule registers, both against
 * SmtpSink, a local SMTP server, and against a closed port. Each test builds its own container and
 * collects the SendCompleted events, to check that each operation raises exactly one event with
 * Error set only when it failed. The sender test also reads the raw DATA the sink received, to
 * find the headers, the HTML body and the base64 attachment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Autofac;
using Valsanix.Report.Common;
using Valsanix.Report.EmailManager;
using Valsanix.Report.Models.Emails;
using Xunit;

namespace Valsanix.Report.Tests.Email
{
    public class EmailManagerTests
    {
        private static Autofac.IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule<CommomIocModule>();
            builder.RegisterModule<EmailManagerIocModule>();
            return builder.Build();
        }

        private static MailHostConfiguration Host(int port)
        {
            // Only the port changes between a reachable and an unreachable host.
            return new MailHostConfiguration { Name = "sink", Host = "127.0.0.1", Port = port, From = "reports@example.org" };
        }

        [Fact]
        public async Task HostCheckPassesAgainstTheSinkFailsOnAClosedPortAndReadsSize()
        {
            // The size given to the sink is what it advertises in its EHLO SIZE line, so
            // GetMaxSizeAsync must return that same number.
            using (var sink = new SmtpSink(35882577))
            using (var container = BuildContainer())
            {
                var manager = container.Resolve<IHostConfigurationManager>();
                var completions = new List<AsyncCompletedEventArgs>();
                manager.SendCompleted += (s, e) => completions.Add(e);

                // The host is state on the manager, so the same manager is pointed at another host
                // between the two checks.
                manager.MailHostConfiguration = Host(sink.Port);
                Assert.True(await manager.CheckConnectionAsync());
                Assert.Equal(35882577, await manager.GetMaxSizeAsync());

                manager.MailHostConfiguration = Host(SmtpSink.ClosedPort());
                Assert.False(await manager.CheckConnectionAsync());

                // One event per check, in call order: the successful check has no Error; the
                // failed one has an Error and a UserState naming the host.
                Assert.Equal(2, completions.Count);
                Assert.Null(completions[0].Error);
                Assert.NotNull(completions[1].Error);
                Assert.Contains("127.0.0.1", completions[1].UserState.ToString());
            }
        }

        [Fact]
        public async Task SendDeliversRecipientsSubjectBodyAndAttachment()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            var bytes = new byte[300];
            // A fixed seed of 7 makes the attachment bytes repeatable; the file is deleted in the
            // finally block even when an assertion fails.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(path, bytes);
            try
            {
                using (var sink = new SmtpSink(1000000))
                using (var container = BuildContainer())
                {
                    var sender = container.Resolve<IEmailSender>();
                    AsyncCompletedEventArgs completed = null;
                    sender.SendCompleted += (s, e) => completed = e;
                    var message = new MailMessage { Subject = "Monthly figures", Body = "<p>See the report</p>" };
                    message.Recipients.Add(new MailRecipient { Name = "Ann", Email = "ann@example.org" });
                    message.Recipients.Add(new MailRecipient { Email = "bob@example.org" });
                    message.Attachments.Add(new MailAttachment { Path = path, Name = "figures.bin" });

                    // HtmlBody set to true is what makes "text/html" appear in the received data.
                    Assert.True(await sender.SendAsync(new Envelop(Host(sink.Port), new MailMesssageConfiguration { HtmlBody = true }, message)));

                    var received = Assert.Single(sink.Messages);
                    Assert.Contains("reports@example.org", received.From);
                    // Recipients arrive in the order they were added; the display name of Ann does
                    // not hide her address.
                    Assert.Equal(2, received.Recipients.Count);
                    Assert.Contains("ann@example.org", received.Recipients[0]);
                    Assert.Contains("bob@example.org", received.Recipients[1]);
                    Assert.Contains("Subject: Monthly figures", received.Data);
                    Assert.Contains("text/html", received.Data);
                    Assert.Contains("<p>See the report</p>", received.Data);
                    Assert.Contains("figures.bin", received.Data);
                    // The sink ends every received line with \n, so removing those joins the
                    // base64 text back together if the encoder split it over several lines.
                    Assert.Contains(Convert.ToBase64String(bytes), received.Data.Replace("\n", ""));
                    Assert.NotNull(completed);
                    Assert.Null(completed.Error);
                    Assert.Null(sender.LastException);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task SendToAnUnreachableHostReturnsFalseAndKeepsTheError()
        {
            using (var container = BuildContainer())
            {
                var sender = container.Resolve<IEmailSender>();
                AsyncCompletedEventArgs completed = null;
                sender.SendCompleted += (s, e) => completed = e;
                var message = new MailMessage { Subject = "s", Body = "b" };
                message.Recipients.Add(new MailRecipient { Email = "ann@example.org" });

                // An unreachable host makes SendAsync return false rather than throw.
                Assert.False(await sender.SendAsync(new Envelop(Host(SmtpSink.ClosedPort()), new MailMesssageConfiguration(), message)));

                Assert.NotNull(sender.LastException);
                // The error is kept on the sender as LastException, and the very same object is
                // passed to the event together with the sender's UserState.
                Assert.Same(sender.LastException, completed.Error);
                Assert.Equal(sender.UserState, completed.UserState);
            }
        }
    }
}
