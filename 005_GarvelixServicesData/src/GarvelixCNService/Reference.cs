//------------------------------------------------------------------------------
// The WCF client of the Chinese build's licence service, in the form "Add Service Reference"
// generates, with the one operation GarvelixChinaService calls. The endpoint is read from the
// program's .config: <system.serviceModel><client><endpoint contract="GarvelixCNService.soapPort" .../>.
//------------------------------------------------------------------------------

namespace GarvelixCNService
{
    using System.ServiceModel;

    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "GarvelixCNService.soapPort")]
    public interface soapPort
    {
        [OperationContract(Action = "http://tempuri.org/CheckActivationCode", ReplyAction = "*")]
        int CheckActivationCode(out string licenceData, string activationKey, string macAddress);
    }

    public class soapPortClient : ClientBase<soapPort>, soapPort
    {
        public soapPortClient()
        {
        }

        public int CheckActivationCode(out string licenceData, string activationKey, string macAddress)
        {
            return base.Channel.CheckActivationCode(out licenceData, activationKey, macAddress);
        }
    }
}
