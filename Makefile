# Builds the program, its tests and the stand-ins, and runs them under mono.
#   make build   program, tests, engine and Windows stand-ins
#   make test    build, start the server stand-in, run the tests under Xvfb
#   make start   build, start the server stand-in, open the dashboard on the stand-ins
#                (ARGS=DEBUG prints what the page receives; ARGS="TRIM MODEL=... SERIAL=..." trims)

OUT       := src/bin/Debug/net48
TEST_OUT  := tests/bin/Debug/net48
PORT      ?= 8765
SERVER    := http://127.0.0.1:$(PORT)/
RECORD    ?= $(CURDIR)/record
XUNIT     := $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
MONO_ENV  := PATH="$(CURDIR)/stubs/bin:$$PATH" DORSALIA_RECORD_DIR="$(RECORD)"
REGISTRY  := HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia

.PHONY: build test start server-start server-stop

build:
	dotnet build src/DorsaLia.csproj -nologo -v q
	dotnet build tests/DorsaLia.Tests.csproj -nologo -v q
	for dir in $(OUT) $(TEST_OUT); do \
	  gcc -shared -fPIC -O2 -o $$dir/libengine.so stubs/engine/engine.c && \
	  gcc -shared -fPIC -O2 -o $$dir/libwinstub.so stubs/windows/winstub.c && \
	  cp stubs/engine/drives.txt $$dir/ || exit 1; \
	done
	mkdir -p "$(RECORD)/E:" "$(RECORD)/F:" stubs/server/files/dashboard/setup
	mcs -nologo -out:stubs/server/files/dashboard/setup/DorsaLiaSetup.exe stubs/server/setup/DorsaLiaSetup.cs

server-start:
	python3 stubs/server/server.py $(PORT) --record "$(RECORD)" 2>"$(RECORD)/server.log" & echo $$! > "$(RECORD)/server.pid"
	sleep 1; kill -0 `cat "$(RECORD)/server.pid"` || { cat "$(RECORD)/server.log"; exit 1; }

server-stop:
	-kill `cat "$(RECORD)/server.pid"` 2>/dev/null; rm -f "$(RECORD)/server.pid"

test: build server-start
	$(MONO_ENV) DORSALIA_SERVER="$(SERVER)" xvfb-run -a mono $(XUNIT) $(TEST_OUT)/DorsaLia.Tests.dll -noshadow -noappdomain -parallel none; \
	  status=$$?; $(MAKE) -s server-stop; exit $$status

start: build server-start
	csharp -e 'Microsoft.Win32.Registry.SetValue(@"$(REGISTRY)", "SERVERURL", "$(SERVER)"); Microsoft.Win32.Registry.SetValue(@"$(REGISTRY)", "MARKETOURL", "$(SERVER)marketo/");'
	cd "$(RECORD)" && $(MONO_ENV) MONO_TRACE_LISTENER=Console.Out $(if $(DISPLAY),,xvfb-run -a) mono --debug "$(CURDIR)/$(OUT)/DorsaLia.exe" $(ARGS); \
	  status=$$?; cd "$(CURDIR)" && $(MAKE) -s server-stop; exit $$status
