using System;
using System.Windows.Threading;
using FenlevioAutomation.RSLogix5000;
using Logix5000.DataLog.ViewModel;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000DataLogInterop;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void NewLog()
    {
        var context = QueueSynchronizationContext.Install();
        var controller = new StandInController("Ctl", 100000, 100000) { IsOnline = true };
        var session = new ConfigSessionProxy(controller.Handle);
        var model = new DataLogModelProxy(session);
        session.Startup("Log1", true);
        context.RunPending();
        Assert.Equal("Log1", model.Name);
        Assert.NotEqual(0u, model.Uid);
        model.Name = "";
        context.RunPending();
        Assert.NotNull(model.GetErrorInfo(ErrorLevel.Error, "Name"));
    }
}
