src/bin/Streaming.dll: src/Service.cs stubs/*.cs
	mkdir -p $(@D)
	mcs -t:library -out:$@ -pkg:wcf -r:System.Web -r:System.Drawing -r:System.Xml.Linq -r:System.ServiceModel.Activation $^

run: src/bin/Streaming.dll
	nginx -c $(CURDIR)/nginx.conf -g "daemon off;" & fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000
