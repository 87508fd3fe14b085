// The game's realtime server: the real Faye pub/sub server (npm `faye`) on node's http.
// Start: `npm install && node server.js` in stubs/faye. Settings: FAYE_PORT (default 8301); mount path /faye.
var http = require('http');
var faye = require('faye');

var port = parseInt(process.env.FAYE_PORT || '8301', 10);
var bayeux = new faye.NodeAdapter({ mount: '/faye', timeout: 45 });
var server = http.createServer();
bayeux.attach(server);
server.listen(port, '127.0.0.1', function () {
  console.log('faye listening on http://127.0.0.1:' + port + '/faye');
});
