// Stand-in for a MongoDB server: an in-memory server that speaks MongoDB's wire protocol,
// for the tests and the example. Start it with `node stubs/server.mjs`; stop it with Ctrl+C.
import { congodb } from '@push.rocks/smartmongo';

const server = new congodb.CongoServer({ host: '127.0.0.1', port: 27017 });
await server.start();
console.log('stand-in MongoDB server listening on 127.0.0.1:27017');
