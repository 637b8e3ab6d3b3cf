using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Jaltavio.Composite.SpringExtensions;
using Jaltavio.Composite.SpringExtensions.Modules;
using Jaltavio.LinkedIn.Core;
using Jaltavio.OAuth.Core;
using WcfExtensions.ServiceModel.Channels;

namespace Examples
{
    /// <summary>
    /// One short example per library; the first argument picks it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "linkedin": LinkedIn(args); return 0;
                case "wcf": Wcf(args.Length > 1 ? args[1] : "Hello through the compression channel"); return 0;
                case "spring": Spring(); return 0;
            }
            Console.WriteLine("usage: Examples.exe linkedin [name] [keyword] | wcf [text] | spring");
            return 1;
        }

        private static void LinkedIn(string[] args)
        {
            var search = new LinkedInSearchRequestBuilder()
                .WithName(args.Length > 1 ? args[1] : "Ada Lovelace")
                .WithKeyword(args.Length > 2 ? args[2] : "engines")
                .FromCountry("gb")
                .SortBy(LinkedInSearchSortTypes.Connections);
            var request = new OAuthRequestBuilder("https://api.linkedin.example/v1/people-search");
            search.CreateRequest(request);
            Console.WriteLine(request.RequestUrl);

            var invite = new LinkedInInviteRequestBuilder
            {
                Email = "ada@mailhost.example", FirstName = "Ada", LastName = "Lovelace",
                Subject = "Invitation", Body = "Let's connect.", AuthType = "NAME_SEARCH", AuthValue = "12345:abc"
            };
            Console.WriteLine(invite.CreateRequest());
        }

        private static void Wcf(string text)
        {
            var binding = new CustomBinding(new CompressionBindingElement(), new TextMessageEncodingBindingElement(), new TcpTransportBindingElement());
            var uri = new Uri("net.tcp://127.0.0.1:45810/example");
            var listener = binding.BuildChannelListener<IDuplexSessionChannel>(uri, new BindingParameterCollection());
            listener.Open();
            var received = Task.Run(() =>
            {
                var channel = listener.AcceptChannel();
                channel.Open();
                var message = channel.Receive();
                Console.WriteLine("Arrived: {0} {1}", message.Headers.Action, message.GetBody<string>());
                channel.Close();
            });

            var factory = binding.BuildChannelFactory<IDuplexSessionChannel>(new BindingParameterCollection());
            factory.Open();
            var client = factory.CreateChannel(new EndpointAddress(uri));
            client.Open();
            client.Send(Message.CreateMessage(binding.MessageVersion, "urn:example/say", text));
            received.Wait();
            client.Close();
            factory.Close();
            listener.Close();
        }

        private static void Spring()
        {
            var bootstrapper = new ExampleBootstrapper();
            bootstrapper.Run();
            Console.WriteLine(ServiceLocator.Current.GetInstance<Greeter>().Greet("Spring"));
        }
    }

    public class Greeter
    {
        public string Greet(string name)
        {
            return "Hello, " + name + ", from the object defined in objects.xml";
        }
    }

    public class ExampleBootstrapper : SimpleSpringBootstrapper
    {
        protected override void LoadModules()
        {
            new ModuleLoader().LoadConfigs(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "objects.xml") });
        }

        protected override void ConfigureContainer()
        {
            ServiceLocator.SetLocatorProvider(() => new SpringServiceLocatorAdapter(Container));
        }
    }
}
