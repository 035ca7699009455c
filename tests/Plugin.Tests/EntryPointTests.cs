/*
 * Checks that creating the plugin's EntryPoint registers two plugins-menu buttons, one order-edit
 * button and two payment systems on the host, and that Dispose takes every one of them away again.
 */
using Xunit;

namespace Plugin.Tests
{
    public class EntryPointTests : PluginTest
    {
        [Fact]
        public void StartRegistersButtonsAndPaymentSystemsAndDisposeRemovesThem()
        {
            var plugin = new EntryPoint();

            Assert.Equal(new[] { "Конфигурация ObneDex", "Диагностика подключения ObneDex" }, Host.PluginsMenuButtons.Keys);
            Assert.Equal(new[] { "ObneDex" }, Host.OrderEditButtons.Keys);
            Assert.Equal(new[] { "obnedex_discount", "obnedex_gift" }, Host.PaymentSystems.Keys);

            plugin.Dispose();

            Assert.Empty(Host.PluginsMenuButtons);
            Assert.Empty(Host.OrderEditButtons);
            Assert.Empty(Host.PaymentSystems);
        }
    }
}
