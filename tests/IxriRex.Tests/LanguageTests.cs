/*
 * Checks that the language picked on the login page carries into the pages opened after logging
 * in, and that a TranslateExtension binding follows later language changes.
 */
using IxriRex.Extensions;

namespace IxriRex.Tests
{
    /// <summary>Job 4: the language chosen on the login page.</summary>
    public class LanguageTests
    {
        [Fact]
        public void PagesOpenedAfterTheChoiceShowItsTexts()
        {
            using var device = new TestDevice().Start();
            // The texts checked are Russian, so of the two taps the last one wins.
            device.Do("tap GR", "tap RU");
            device.LogIn();
            Assert.Contains("Записи\nImage: patients_blue.png\nПациенты", device.Do("show"));
            Assert.Contains("Записи\nФильтр по врачу", device.Do("tap Записи", "show"));
            Assert.Contains("Загрузить ещё", device.Do("back", "tap Пациенты", "show"));
            Assert.Contains("Уведомления\n", device.Do("back", "tap Уведомления", "show"));
            Assert.Contains("Выберите пользователя", device.Do("show"));

            // After a restart, choosing ENG again turns the menu back to English.
            device.Start().Do("tap RU", "tap ENG");
            device.LogIn();
            Assert.Contains("Appointments\nImage: patients_blue.png\nPatients", device.Do("show"));
        }

        [Fact]
        public void TranslateExtensionBindingFollowsTheTranslatorsLanguage()
        {
            using var device = new TestDevice().Start();
            var label = new Label();
            // ProvideValue is called with no service provider and its result is used as a binding,
            // so the label follows each language tap without being set again.
            label.SetBinding(Label.TextProperty, (BindingBase)new TranslateExtension { Key = "Patients" }.ProvideValue(null));
            Assert.Equal("Patients", label.Text);
            device.Do("tap RU");
            Assert.Equal("Пациенты", label.Text);
            device.Do("tap GR");
            Assert.Equal("Ασθενείς", label.Text);
        }
    }
}
