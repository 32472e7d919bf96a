using System.Linq;
using Components.UI.Config;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // Other programs post notifications to "ui:notification_messages"; each message joins the
    // notification list with its priority.
    public class NotificationSystemServerTests
    {
        [Fact]
        public void PostedMessagesJoinTheNotificationList()
        {
            _ = new NotificationSystemServer();

            Assert.True(new Xml("<notification message=\"Disk 2 is full\" priority_level=\"High\"/>").Send("ui:notification_messages"));

            NotificationMessage added = NotificationSystem.Instance.MessageQueue.Last();
            Assert.Equal("Disk 2 is full", added.Message);
            Assert.Equal(PriorityLevel.High, added.Priority);
        }

        [Fact]
        public void PriorityRulesAndMessagesWithoutText()
        {
            _ = new NotificationSystemServer();
            int before = NotificationSystem.Instance.MessageQueue.Count;

            // Priority names are matched exactly; any other is Low.
            new Xml("<notification message=\"Update ready\" priority_level=\"high\"/>").Send("ui:notification_messages");
            new Xml("<notification message=\"Backup done\"/>").Send("ui:notification_messages");
            // Without a message nothing is added.
            new Xml("<notification priority_level=\"High\"/>").Send("ui:notification_messages");

            var added = NotificationSystem.Instance.MessageQueue.Skip(before).ToList();
            Assert.Equal(new[] { "Update ready", "Backup done" }, added.Select(m => m.Message));
            Assert.All(added, m => Assert.Equal(PriorityLevel.Low, m.Priority));
        }
    }
}
