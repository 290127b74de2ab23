//------------------------------------------------------------------------------
// The WCF client of the Chinese build's licence service, in the form "Add Service Reference"
// generates, with the one operation GarvelixChinaService calls. The endpoint's address is read from
// the program's .config: <appSettings> key "GarvelixCNService.soapPort" (SOAP 1.1, basic HTTP binding).
//------------------------------------------------------------------------------

namespace GarvelixCNService
{
    using System.Configuration;
    using System.ServiceModel;

    [ServiceContract(Namespace = "http://tempuri.org/")]
    public interface soapPort
    {
        [OperationContract(Action = "http://tempuri.org/CheckActivationCode", ReplyAction = "*")]
        int CheckActivationCode(out string licenceData, string activationKey, string macAddress);
    }

    public class soapPortClient : ClientBase<soapPort>, soapPort
    {
        /// <summary>
        /// The address is read from the .config file itself: under Mono, System.Web.Services sets its
        /// own configuration system in place of the program's, and the sections come out empty.
        /// </summary>
        public soapPortClient()
            : base(new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                .AppSettings.Settings["GarvelixCNService.soapPort"].Value))
        {
        }

        public int CheckActivationCode(out string licenceData, string activationKey, string macAddress)
        {
            return base.Channel.CheckActivationCode(out licenceData, activationKey, macAddress);
        }
    }
}
