#!/usr/bin/env python3
# Stand-in for the update server (updates.example): a plain file server on 127.0.0.1 for this
# folder (or --root). Requests in proxy form (GET http://host/path) are served by their path too.
import argparse, functools, http.server, sys, urllib.parse

class Handler(http.server.SimpleHTTPRequestHandler):
    def translate_path(self, path):
        return super().translate_path(urllib.parse.urlsplit(path).path)

    def log_message(self, *args):
        pass

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=80)
parser.add_argument("--root", default=sys.path[0])
args = parser.parse_args()
server = http.server.ThreadingHTTPServer(("127.0.0.1", args.port), functools.partial(Handler, directory=args.root))
print(server.server_address[1], flush=True)
server.serve_forever()
